using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Forms
{
    /// <summary>
    /// One layout variant of a form (e.g. "Compact", "Regular"): rows of field ids. The layout
    /// designed by the user, kept in the profile, takes the place of the one set by code.
    /// </summary>
    public class FormLayoutDef
    {
        private readonly Form _form;
        private string[][] _defaultRows;
        private string[][] _profileRows;

        internal FormLayoutDef(Form form, string name)
        {
            _form = form;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The rows shown: the profile's layout if there is one, else the default; null when the
        /// layout has neither.
        /// </summary>
        public string[][] Rows => _profileRows ?? _defaultRows;

        internal string[][] ProfileRows => _profileRows;

        public void SetDefaultLayout(string[][] columnIds)
        {
            _defaultRows = Copy(columnIds);
            _form.OnLayoutDefChanged(this);
        }

        public void SetProfileLayout(string[][] columnIds)
        {
            _profileRows = Copy(columnIds);
            _form.OnLayoutDefChanged(this);
        }

        internal void LoadProfileLayout(string[][] columnIds)
        {
            _profileRows = Copy(columnIds);
        }

        public IEnumerable<FieldLayoutData> GetFieldLayoutData()
        {
            var rows = Rows ?? _form.AllFields.Select(x => new[] { x.Id }).ToArray();
            return rows.SelectMany((row, rowIndex) => row.Select((id, column) => new FieldLayoutData(id, rowIndex, column))).ToArray();
        }

        private static string[][] Copy(string[][] rows)
        {
            return rows?.Select(x => (x ?? new string[0]).ToArray()).ToArray();
        }
    }
}
