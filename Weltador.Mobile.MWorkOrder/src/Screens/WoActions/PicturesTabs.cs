using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// Pictures of a work task: from the task, a tab to add one and the list; from a picture, that
    /// picture alone.
    /// </summary>
    [Activity]
    public class PicturesTabs : UmaTabActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Pictures;
        }

        public override void SetupTabs()
        {
            if (NavigationHelper.GetNavigationParameter<PictureNavParam>(Intent) != null)
            {
                AddTab<AddPicture, PictureNavParam>(Localisation.Properties.Resources.Picture);
                return;
            }
            AddTab<AddPicture, ExecutionInstancesNavParam>(Localisation.Properties.Resources.AddNew);
            AddTab<PictureList, ExecutionInstancesNavParam>(Localisation.Properties.Resources.Pictures);
        }
    }
}
