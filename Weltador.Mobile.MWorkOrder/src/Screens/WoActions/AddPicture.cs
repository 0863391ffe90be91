/*
 * A form tab for a picture on a work task. Resolver.BuildUp in OnCreate runs Initialize, which
 * sets the form data and starts loading asynchronously. When the arguments carry a picture
 * parameter, that existing picture is loaded. Otherwise a new picture is prepared for the selected
 * work task's mobile work order.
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
    /// Form tab for a picture: a new one on the selected work task, or the one the picture
    /// parameter names.
    /// </summary>
    public class AddPicture : FormTab<PictureFormData>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Runs Initialize; the load it starts completes asynchronously, after OnCreate
            // returns.
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FormScreen, container, false);
        }

        [InjectionMethod]
        public async void Initialize(PictureFormData formData)
        {
            FormData = formData;
            var pictureParam = NavigationHelper.GetNavigationParameter<PictureNavParam>(Arguments);
            // The picture parameter takes precedence, and the return skips the new-picture setup,
            // including ReloadOnSave.
            if (pictureParam != null)
            {
                await FormData.LoadExistingPictureAsync(pictureParam.MobileWorkOrderSeq, pictureParam.SeqNo, pictureParam.TaskStepSeq);
                return;
            }
            // Only the new-picture form reloads after a save.
            FormData.ReloadOnSave = true;
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            // The second argument is passed as null here.
            await FormData.LoadNewPicture(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq, null);
        }
    }
}
