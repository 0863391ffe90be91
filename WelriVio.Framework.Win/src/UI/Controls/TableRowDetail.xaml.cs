/*
 * Page showing the detail form for one table row: navigation supplies the row data, and dependency
 * injection then builds the form from it.
 */
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using Unity;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using System.Collections.Generic;

namespace WelriVio.Framework.UI.Controls
{
   public sealed partial class TableRowDetail : Page
   {
      private DatabaseTablesDetailFormData _formData;
      private Dictionary<string, string> _rowData;
      private IUiController _uiController;
      public TableRowDetail()
      {
         this.InitializeComponent();
      }
      [InjectionMethod]
      public void Initialize(IUiController uiController)
      {
         _uiController = uiController;
         _formData = new DatabaseTablesDetailFormData(_uiController, _rowData);
         FormLayout.Form = _formData.Form;
      }

      protected override void OnNavigatedTo(NavigationEventArgs e)
      {
         base.OnNavigatedTo(e);
         // The row data must be stored before BuildUp, which calls Initialize; in the reverse
         // order the form would be built with null row data. Any other parameter type makes the
         // cast throw.
         _rowData = ((DatabaseTablesRowDetailNavParam)e.Parameter).RowData;
         Resolver.BuildUp(this);
      }
   }
}
