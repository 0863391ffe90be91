/*
 * Shows database table rows in a list whose data comes from a static DatabaseTablesFormData built
 * by dependency injection. Column-selection and filter changes on that form data's fields refresh
 * the list, and selecting a row navigates to a detail page for it.
 */
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using System.Linq;
using Windows.UI.Xaml.Controls;

namespace WelriVio.Framework.UI.Controls
{
	public sealed partial class DatabaseViewerPage : Page
	{
		/// <summary>
		/// Static, so every page instance shares the form data created in Initialize.
		/// </summary>
		private static DatabaseTablesFormData _formData;
		private const int NoOfColumns = 8;

		public DatabaseViewerPage()
		{
			this.InitializeComponent();
			// Must come before the next line, because BuildUp calls Initialize, which creates
			// _formData.
			Resolver.BuildUp(this);
			FormLayout.Form = _formData.Form;

			// Required keeps this page instance cached across navigation, so returning from
			// TableRowDetail reuses it.
			this.NavigationCacheMode = Windows.UI.Xaml.Navigation.NavigationCacheMode.Required;
		}

		[Unity.InjectionMethod]
		public void Initialize(IUiController uiController, IDatabaseController dbController)
		{
			_formData = new DatabaseTablesFormData(dbController, ColumnsSelectionChangedEventHandler, FilterByColumnValueChangedEventHandler);
		}

		private void FilterByColumnValueChangedEventHandler(object sender, ValueChangedEventArgs valueChangedEventArgs)
		{
			var filterByColValue = valueChangedEventArgs.NewValue as string;
			// An empty or null filter restores all rows; otherwise whitespace around the filter is
			// trimmed before matching.
			DataTable.ItemsSource = string.IsNullOrEmpty(filterByColValue) ? _formData.ColumnsToDisplay : _formData.FilterDataByKey(filterByColValue.Trim());
		}

		private async void ColumnsSelectionChangedEventHandler(object sender, ValueChangedEventArgs valueChangedEventArgs)
		{
			// Ignores changes from anything other than a visible multi-select field.
			if (sender is ComboMultiSelectField comboMultiSelect && comboMultiSelect.IsVisible)
			{
				await _formData.LoadRowData(comboMultiSelect);
				PopulateData();
			}
		}

		private void PopulateData()
		{
			DataTable.ItemsSource = null;
			if (_formData.ColumnsToDisplay.Count <= 0)
			{
				DataTable.Header = null;
				return;
			}

			if (!string.IsNullOrEmpty(_formData.FilterQuery))
			{
				var formattedRows = _formData.FilterDataByKey(_formData.FilterQuery.Trim());
				DataTable.ItemsSource = formattedRows;
				if (formattedRows.Count > 0)
				{
					// The first row serves as the header only when at most 8 columns are selected;
					// with 9 selected, no header is shown.
					DataTable.Header = _formData.ColumnsSelectedCount <= NoOfColumns ? formattedRows.FirstOrDefault() : null;
				}
			}
			else
			{
				DataTable.ItemsSource = _formData.ColumnsToDisplay;
				DataTable.Header = _formData.ColumnsSelectedCount <= NoOfColumns ? _formData.ColumnsToDisplay.FirstOrDefault() : null;
			}
		}

		private void DataTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (DataTable.ItemsSource != null && DataTable.SelectedIndex >= 0)
			{
				var tableRowDetailNavParam = new DatabaseTablesRowDetailNavParam(_formData.GetRowAtPosition(DataTable.SelectedIndex));
				Frame.Navigate(typeof(TableRowDetail), tableRowDetailNavParam);
			}
		}
	}
}
