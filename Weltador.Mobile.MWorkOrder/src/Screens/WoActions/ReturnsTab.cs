using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Controls;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// Returns of a work task: the form for a new return, then the reported ones.
    /// </summary>
    [Activity]
    public class ReturnsTab : UmaTabActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Returns;
        }

        public override void SetupTabs()
        {
            AddTab<AddReturn, ExecutionInstancesNavParam>(Localisation.Properties.Resources.AddNew);
            AddTab<ReturnList, ExecutionInstancesNavParam>(Localisation.Properties.Resources.Returns);
        }
    }
}
