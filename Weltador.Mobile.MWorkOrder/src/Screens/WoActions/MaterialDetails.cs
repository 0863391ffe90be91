/*
 * Activity that shows one existing material line of a work order, opened from the materials list.
 * Injection supplies the data handler, event aggregator, navigation service and form data. Each
 * start reads the navigation parameter from the intent and fetches the work task details. It then
 * loads the material identified by the line item numbers and order number into the form and
 * subscribes to the form-state event, whose handler goes back to the previous screen. Whether the
 * line is planned or reported sets the title and decides whether an Unissue action appears. A
 * saved unissue finishes the activity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// Material Details.
    /// </summary>
    [Activity]
    public class MaterialDetails : FormActivity<MaterialsFormData>
    {
        // injectable variables
        private IDataHandler _dataHandler;
        private IAppNavigationService _navigation;
        private IEventAggregator _eventAggregator;

        // instance variables
        private ActionMenuItem _actionButton;
        /// <summary>
        /// LoadData sets this parameter, and both menu methods test it. If the menu is built while
        /// it is still null, no Unissue button is added.
        /// </summary>
        private MaterialsNavParam _navParam;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FormScreen);
            // BuildUp calls Initialize, so the handler, aggregator and form data that LoadData
            // uses are in place before OnStart runs.
            Resolver.BuildUp(this);
        }

        /// <summary>
        /// Load data to view.
        /// </summary>
        private async Task LoadData()
        {
            _navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Intent);
            if (_navParam != null)
                if (_navParam.MobileWorkOrderSeq.HasValue && !FormData.HasChanges)
                {
                    var workOrder = await _dataHandler.GetWorkTaskDetailsAsync(_navParam.MobileWorkOrderSeq);
                    await FormData.LoadExistingMaterialAsync(workOrder, _navParam.LineItemNo, _navParam.LineItemNoDetail, _navParam.MainMaterialOrderNo);                       

                    if (_eventAggregator != null)
                    {
                        // Unsubscribing first means repeated starts leave a single OnSaveComplete
                        // subscription instead of adding one per start.
                        _eventAggregator.GetEvent<WorkOrderObjectFormStateEvent>().Unsubscribe(OnSaveComplete);
                        _eventAggregator.GetEvent<WorkOrderObjectFormStateEvent>().Subscribe(OnSaveComplete);
                    }

                    // Here the flag is set false, whereas AddExpense sets it true. On this screen
                    // the form-state event leads to OnSaveComplete, which leaves the screen.
                    FormData.ReloadOnSave = false;
                    // Any value other than Reported gives the Planned title.
                    Title = _navParam.PlannedOrReported.Equals(MaterialsDetailsTypes.Reported) ? Localisation.Properties.Resources.Reported : Localisation.Properties.Resources.Planned;
                }
        }

        /// <summary>
        /// Sets up all required injected depednencies
        /// </summary>
        [InjectionMethod]
        public void Initialize(IDataHandler data, IEventAggregator eventAggregator, IAppNavigationService navigation, MaterialsFormData materialsFormData)
        {
            _dataHandler = data;
            _eventAggregator = eventAggregator;
            _navigation = navigation;
            FormData = materialsFormData;
        }

        /// <summary>
        /// Fires when the activity is opened
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            await LoadData();
        }

        /// <summary>
        /// On Order completed.
        /// </summary>
        /// <param name="e">Instance containing the event data.</param>
        protected void OnSaveComplete(EventArgs e)
        {
            // The handler removes itself before going back, so a later form-state event does not
            // navigate again from this screen.
            if (_eventAggregator != null)
                _eventAggregator.GetEvent<WorkOrderObjectFormStateEvent>().Unsubscribe(OnSaveComplete);

            _navigation.GoBack();
        }


        /// <summary>
        /// Add Icon to action bar.
        /// </summary>
        /// <param name="menu">Instance containing the event data.</param>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (_navParam != null)
            {
                // Both conditions are required: the line must be a reported one, and the parameter
                // must allow unissue. A planned line never gets the button.
                if (_navParam.PlannedOrReported.Equals(MaterialsDetailsTypes.Reported) && _navParam.CanShowUnIssueMaterial)
                {
                    _actionButton = new ActionMenuItem(Localisation.Properties.Resources.Unissue, Resource.Id.action_unissue)
                    {
                        Text = Localisation.Properties.Resources.Unissue,
                        ShowAsAction = ShowAsAction.Always
                    };
                    menu.Add(_actionButton);
                }
            }
            // Returning true lets the menu be shown even when no button was added.
            return true;
        }

        /// <summary>
        /// Occurs when a menu item is selected.
        /// </summary>
        /// <returns>Indicates whether event handling was successful or not.</returns>
        /// <param name="item">Selected menu item.</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (_navParam != null)
                if (_navParam.PlannedOrReported.Equals(MaterialsDetailsTypes.Reported) && item.ItemId == Resource.Id.action_unissue)
                    Unissue();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// unissue repaired material.
        /// </summary>
        public async void Unissue()
        {
            // Only a Saved result closes the activity. Any other result leaves the form open.
            if (await FormData.UnissueAsync() == MaterialsFormData.ActionResult.Saved)
                Finish();
        }
    }
}
