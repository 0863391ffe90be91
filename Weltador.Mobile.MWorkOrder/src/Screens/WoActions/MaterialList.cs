/*
 * Tab fragment that lists a work order's materials. MaterialTabs adds it once for planned lines
 * and once for reported lines, and the PlannedOrReported value in its arguments tells the two
 * apart. Injection runs in the constructor. Each start, and each change to visible, reloads the
 * list, with a busy flag that drops any load requested while another is in progress. The list is
 * built from the work task details or, when those are missing, from the pool task found through
 * the mobile work order. Selecting an item opens MaterialDetails.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// Materials List.
    /// </summary>
    [Activity]
    public class MaterialList : SummaryListTab<MaterialsListData, MaterialSummary>
    {
        private IDataHandler _data;
        private INavigationService _navigationService;
        private IUser _user;
        /// <summary>
        /// LoadData refreshes this parameter. OnItemSelected does nothing until it holds a work
        /// order sequence.
        /// </summary>
        private MaterialsNavParam _navParam;
        /// <summary>
        /// The controller is kept so that OnCreate can initialize the base a second time with
        /// another layout name.
        /// </summary>
        private IUiController _uiController;

        public MaterialList()
        {
            // Injection runs here, before OnCreate, so _uiController and ListData are already set
            // when OnCreate reads the arguments.
            Resolver.BuildUp(this);
        }

        /// <summary>
        /// Initializes the specified list data.
        /// </summary>
        [InjectionMethod]
        public void Initialize(MaterialsListData listData, IDataHandler data, IUiController uiController, INavigationService navigationService, IUser userInfo)
        {
            base.Initialize(uiController);
            _uiController = uiController;
            _data = data;
            _navigationService = navigationService;
            _user = userInfo;
            ListData = listData;
        }

        /// <summary>
        /// The reported tab shows its cards in the Reported layout (issued count in place of the
        /// planned quantity); the navigation value comes with the arguments, after injection.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Arguments);
            // When no parameter is present, the layout from Initialize stays as it is.
            if (navParam != null && navParam.PlannedOrReported != MaterialsDetailsTypes.Planned)
                base.Initialize(_uiController, MaterialSummary.ReportedLayoutName);
        }

        public override void OnStart()
        {
            base.OnStart();
            LoadData();
        }

        public override bool UserVisibleHint
        {
            get { return base.UserVisibleHint; }
            set
            {
                base.UserVisibleHint = value;
                if (UserVisibleHint)
                {
                    LoadData();
                }
            }
        }

        /// <summary>
        /// This flag guards LoadData, which both OnStart and the visibility setter call. A call
        /// made while a load is awaiting returns at once and is not queued. The flag is cleared
        /// only after the awaits finish.
        /// </summary>
        bool _busy;
        /// <summary>
        /// Loads the data.
        /// </summary>
        public async void LoadData()
        {
            if (_busy == true)
                return;

            _busy = true;
            _navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Arguments);
            if (_navParam != null)
                ListData.MaterialsToShow = _navParam.PlannedOrReported == MaterialsDetailsTypes.Planned
                    ? Data.Enumerations.MaterialView.Planned
                    : Data.Enumerations.MaterialView.Reported;
            if (_navParam != null)
                if (_navParam.MobileWorkOrderSeq.HasValue)
                {
                    var workOrder = await _data.GetWorkTaskDetailsAsync(_navParam.MobileWorkOrderSeq);
                    // When no work task details exist, the list falls back to the pool task found
                    // from the mobile work order's WoNo and TaskSeq.
                    if (workOrder == null)
                    {
                        var mobileWorkOrder = await _data.GetMobileWorkOrder(_navParam.MobileWorkOrderSeq.Value);
                        // The .Value reads require both WoNo and TaskSeq to be set on the mobile
                        // work order.
                        var poolTask = await _data.GetPoolTask(mobileWorkOrder.WoNo.Value, mobileWorkOrder.TaskSeq.Value);
                        await ListData.LoadAsync(poolTask);
                    }
                    else
                    await ListData.LoadAsync(workOrder);
                }
            _busy = false;
        }

        /// <summary>
        /// Opens details of the clicked material.
        /// </summary>
        protected override void OnItemSelected(MaterialSummary item)
        {
            if (_navParam != null)
                if (_navParam.MobileWorkOrderSeq.HasValue)
                {
                    // The new parameter carries the unissue permission and the planned/reported
                    // value forward. MaterialDetails uses them for its title and its Unissue
                    // button.
                    var navParams = MaterialsNavParam.FromObject(_navParam.MobileWorkOrderSeq.Value, item.Material.LineItemNo, item.Material.LineItemNoDetail, item.Material.MaintMaterialOrderNo, _navParam.CanShowUnIssueMaterial, _navParam.PlannedOrReported);
                    _navigationService.NavigateTo<MaterialDetails, MaterialsNavParam>(navParams);
                }
        }
    }
}
