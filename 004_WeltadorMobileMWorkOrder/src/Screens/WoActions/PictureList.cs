using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// The pictures of the selected work task; choosing one opens it.
    /// </summary>
    public class PictureList : SummaryListTab<PicturesListData, PictureSummary>
    {
        private IDataHandler _dataHandler;
        private IAppNavigationService _appNavigationService;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(PicturesListData listData, IUiController uiController, IDataHandler dataHandler, IAppNavigationService appNavigationService)
        {
            base.Initialize(uiController);
            _dataHandler = dataHandler;
            _appNavigationService = appNavigationService;
            ListData = listData;
        }

        public override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            await ListData.LoadAsync(await _dataHandler.GetWorkTaskDetailsAsync(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq));
        }

        protected override void OnItemSelected(PictureSummary item)
        {
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            _appNavigationService.NavigateToPicture(PictureNavParam.FromTaskStep(navParam.SelectedWorkTaskKey, item.Picture.SeqNo, item.Picture.TaskStepSeq));
        }
    }
}
