/*
 * Tab that shows the form for adding a new material to a work order. The container supplies the
 * form data through Initialize. Each time the tab starts, it reads the materials navigation
 * parameter from its arguments. When that parameter carries a work order sequence and the form
 * holds no unsaved changes, it loads a blank material for that work order.
 */
using System.Threading.Tasks;
using Android.App;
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
    [Activity]
    public class Material : FormTab<MaterialsFormData>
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
        public void Initialize(MaterialsFormData materialsFormData)
        {
            FormData = materialsFormData;
        }

        /// <summary>
        /// OnStart is an override and so is async void. The framework does not wait for LoadData,
        /// which runs after base.OnStart.
        /// </summary>
        public override async void OnStart()
        {
            base.OnStart();
            await LoadData();
        }

        private async Task LoadData()
        {
            var navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Arguments);
            // The HasChanges test keeps the user's edits when the tab stops and starts again,
            // rather than replacing them with a fresh material. A missing parameter or missing
            // sequence loads nothing.
            if (navParam != null)
                if (navParam.MobileWorkOrderSeq.HasValue && !FormData.HasChanges)
                {
                    await FormData.LoadNewMaterialAsync(navParam.MobileWorkOrderSeq.Value);
                }
            await Task.FromResult(true);
        }
    }
}
