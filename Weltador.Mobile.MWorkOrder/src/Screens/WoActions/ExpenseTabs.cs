/*
 * Tab activity titled with the My Work text that hosts the expense screens. The add-new form comes
 * first and the expense list second, and each is registered with the execution-instance navigation
 * parameter type. BuildUp runs after the title is set.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    [Activity]
    public class ExpenseTabs : UmaTabActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.MyWork;
            Resolver.BuildUp(this);
        }

        public override void SetupTabs()
        {
            AddTab<AddExpense, ExecutionInstancesNavParam>(Localisation.Properties.Resources.AddNew, 0);
            AddTab<ExpenseList, ExecutionInstancesNavParam>(Localisation.Properties.Resources.Expenses, 0);
        }
    }
}
