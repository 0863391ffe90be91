/*
 * Shows a database viewer screen: a form from DatabaseTablesFormData on top and a recycler list of
 * rows below it. Initialize creates the form data with two callbacks: a change in the column
 * selection loads rows for those columns, and a change in the filter text narrows the rows already
 * loaded. Both paths end in ShowRows, which hands the adapter the rows and the count of selected
 * columns. OnCreate has to build up the activity before it reads _formData.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Adapters;
using WelriVio.UI.Controls;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using Unity;
using AppResource = Weltador.Mobile.MWorkOrder.Resource;

namespace WelriVio.Framework.UI.Activities
{
    /// <summary>
    /// The database viewer: pick a table and its columns, optionally filter by a value, and the
    /// rows are listed below the form.
    /// </summary>
    [Activity]
    public class DatabaseTables : UmaActivity
    {
        private DatabaseTablesFormData _formData;
        private DatabaseTablesAdapter _adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = WelriVio.UI.Properties.Resources.DatabaseViewer;
            SetContentView(AppResource.Layout.DatabaseTables);
            // The build-up runs Initialize and so creates _formData, which the next line reads;
            // moving it lower would leave _formData null there.
            Resolver.BuildUp(this);

            FindViewById<FormLayout>(AppResource.Id.tableForm).Form = _formData.Form;
            _adapter = new DatabaseTablesAdapter();
            var rows = FindViewById<RecyclerView>(AppResource.Id.tableRows);
            rows.SetLayoutManager(new LinearLayoutManager(this));
            rows.SetAdapter(_adapter);
        }

        [InjectionMethod]
        public void Initialize(IDatabaseController dbController)
        {
            _formData = new DatabaseTablesFormData(dbController, ColumnsSelectionChanged, FilterChanged);
        }

        private async void ColumnsSelectionChanged(object sender, ValueChangedEventArgs e)
        {
            // Rows are loaded only for a visible column picker, so a change while it is hidden is
            // ignored.
            if (sender is ComboMultiSelectField columns && columns.IsVisible)
            {
                await _formData.LoadRowData(columns);
                ShowRows(_formData.ColumnsToDisplay);
            }
        }

        private void FilterChanged(object sender, ValueChangedEventArgs e)
        {
            var filter = e.NewValue as string;
            // An empty or null filter shows all loaded rows again; any other text is trimmed
            // first, so " 42 " is looked up as "42".
            ShowRows(string.IsNullOrEmpty(filter) ? _formData.ColumnsToDisplay : _formData.FilterDataByKey(filter.Trim()));
        }

        private void ShowRows(List<SortedDictionary<string, string>> rows)
        {
            // The column count is taken from the current selection each time, so it follows the
            // columns the rows were loaded for.
            _adapter.ColumnCount = _formData.ColumnsSelectedCount;
            _adapter.Rows = rows;
        }
    }
}
