/*
 * Shows a technical attribute summary, numeric or alphanumeric, in two activities that differ only
 * in their form data type. Each OnCreate sets the single-pane layout and calls Resolver.BuildUp,
 * which runs Initialize to store the data handler. Unless the form data was restored, it then
 * resolves fresh form data and calls LoadData. LoadData reads an ObjectTechnicalSummaryNavParam
 * from the Intent, copies its description into the form and loads values by technical spec number,
 * attribute and approval flag.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    [Activity]
    class ObjectTechnicalNumericSummaryDetail : FormActivity<TechnicalNumericFormData>
    {
        private IDataHandler _dataHandler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.single_pane_formtab_layout);
            Resolver.BuildUp(this);

            // Restored form data already holds its values, so resolving and loading again would
            // overwrite them.
            if (!RestoredFormData)
            {
                // Resolved from the container, not constructed here, so the container must be able
                // to build TechnicalNumericFormData.
                FormData = Resolver.Resolve<TechnicalNumericFormData>();
                LoadData();
            }
        }

        [InjectionMethod]
        public void Initialize(IDataHandler dataHandler)
        {
            _dataHandler = dataHandler;
        }

        /// <summary>
        /// Async void: OnCreate returns before loading finishes.
        /// </summary>
        private async void LoadData()
        {
            var navParam = NavigationHelper.GetNavigationParameter<ObjectTechnicalSummaryNavParam>(Intent);

            // With no navigation parameter the form stays empty and has no description.
            if (navParam != null)
            {
                FormData.Description = navParam.Description;
                await FormData.LoadDataAsync(navParam.TechnicalSpecNo, navParam.Attribute, navParam.Approved);
            }
            // Awaiting an already completed task, so this line finishes at once and adds no delay.
            await Task.FromResult(true);
        }
    }

    [Activity]
    class ObjectTechnicalAlphaSummaryDetail : FormActivity<TechnicalAlphaFormData>
    {
        private IDataHandler _dataHandler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.single_pane_formtab_layout);
            Resolver.BuildUp(this);

            // Same restore rule as the numeric activity: only new form data is loaded.
            if (!RestoredFormData)
            {
                // The alphanumeric form data type is the only difference from the numeric
                // activity.
                FormData = Resolver.Resolve<TechnicalAlphaFormData>();
                LoadData();
            }
        }

        [InjectionMethod]
        public void Initialize(IDataHandler dataHandler)
        {
            _dataHandler = dataHandler;
        }

        private async void LoadData()
        {
            var navParam = NavigationHelper.GetNavigationParameter<ObjectTechnicalSummaryNavParam>(Intent);

            if (navParam != null)
            {
                FormData.Description = navParam.Description;
                await FormData.LoadDataAsync(navParam.TechnicalSpecNo, navParam.Attribute, navParam.Approved);
            }
            await Task.FromResult(true);
        }
    }
}
