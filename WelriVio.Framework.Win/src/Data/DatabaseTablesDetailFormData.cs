/*
 * Builds a read-only form from one row's column-to-value map: one text field per entry, each on
 * its own line in the Compact layout, which is the variant shown.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// Form data showing one database row picked in the database viewer: a read-only field per
    /// column, named after the column.
    /// </summary>
    public class DatabaseTablesDetailFormData : FormData
    {
        private readonly IUiController _uiController;
        private readonly Dictionary<string, string> _rowData;

        public DatabaseTablesDetailFormData(IUiController uiController, Dictionary<string, string> rowData)
        {
            _uiController = uiController;
            // A null map gives a form with no fields.
            _rowData = rowData ?? new Dictionary<string, string>();
            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var form = new Form();
            // Field order follows the dictionary's enumeration order.
            var fields = _rowData.Select(x => new TextField { Name = x.Key, Value = x.Value, IsReadOnly = true }).ToArray();
            foreach (var field in fields)
            {
                form.AllFields.Add(field);
            }

            form.GetLayout("Compact").SetDefaultLayout(fields.Select(x => new[] { x.Id }).ToArray());
            form.LayoutVariant = "Compact";
            return form;
        }
    }
}
