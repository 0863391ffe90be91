/*
 * Opens one reported expense for editing. OnCreate sets the form layout and calls
 * Resolver.BuildUp, which runs Initialize to set the form data and load the expense named in the
 * intent's expense parameter.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// Opens one reported expense of a work task for editing.
    /// </summary>
    [Activity]
    public class EditExpense : FormActivity<ExpensesFormData>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The form layout is set before BuildUp starts the load.
            SetContentView(Resource.Layout.FormScreen);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public async void Initialize(ExpensesFormData expensesFormData)
        {
            FormData = expensesFormData;
            var navParam = NavigationHelper.GetNavigationParameter<TaskExpensesNavParam>(Intent);
            // Without the parameter nothing is loaded, and the form keeps the state of the
            // injected form data.
            if (navParam != null)
            {
                // The expense is identified by the pair of mobile work order sequence and
                // transaction id.
                await FormData.LoadExistingExpenseAsync(navParam.MobileWorkOrderSeq, navParam.TransactionId);
            }
        }
    }
}
