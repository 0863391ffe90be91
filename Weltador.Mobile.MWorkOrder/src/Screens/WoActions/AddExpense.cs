/*
 * Tab fragment that shows the form for a new expense. It inflates the shared form layout, and the
 * dependency container then supplies the expense form data through Initialize. Initialize sets the
 * form to reload after saving and starts loading a blank expense for the work order named in the
 * tab's navigation arguments.
 */
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    public class AddExpense : FormTab<ExpensesFormData>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp runs the [InjectionMethod] Initialize, so FormData is assigned and the load
            // starts only after base.OnCreate has run.
            Resolver.BuildUp(this);
        }
        
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FormScreen, container, false);
        }

        /// <summary>
        /// Initialize data here
        /// </summary>
        [InjectionMethod]
        public async void Initialize(ExpensesFormData expensesFormData)
        {
            FormData = expensesFormData;
            // This is set true before the load begins. MaterialDetails sets the same flag to false
            // on its form.
            FormData.ReloadOnSave = true;
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            // Initialize is async void, so it returns to BuildUp before the expense has loaded.
            await FormData.LoadNewExpense(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
        }
    }
}
