/*
 * A form tab for adding a return to the selected work task. Resolver.BuildUp in OnCreate runs
 * Initialize, which sets the form data, turns on reload after save, and loads a new return for the
 * mobile work order named in the execution-instance parameter.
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
    /// <summary>
    /// Form tab for a new return on the selected work task; it reloads empty after each save.
    /// </summary>
    public class AddReturn : FormTab<TaskReturnFormData>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FormScreen, container, false);
        }

        [InjectionMethod]
        public async void Initialize(TaskReturnFormData formData)
        {
            FormData = formData;
            // This is set before loading, so each save brings up a fresh return form.
            FormData.ReloadOnSave = true;
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            // Only the mobile work order sequence of the selected task key is used.
            await FormData.LoadNewReturn(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
        }
    }
}
