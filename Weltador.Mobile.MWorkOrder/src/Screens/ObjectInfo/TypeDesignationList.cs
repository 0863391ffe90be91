using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    /// <summary>
    /// The type designation attributes of an object.
    /// </summary>
    [Activity]
    public class TypeDesignationList : SummaryListActivity<TypeDesignationListData, ObjectTypeDesignationSummary>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.TypeDesignation;
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(TypeDesignationListData listData)
        {
            ListData = listData;
            // The list holds numeric and alphanumeric values, each shown with the list data's definition for its kind
            // (ObjectTypeDesignationSummary is abstract and has no summary layout of its own, so the base Initialize is not called).
            Adapter = new ItemSummaryAdapter(listData);
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
            await ListData.LoadData(navParam.MchContract, navParam.MchCode);
        }

        private sealed class ItemSummaryAdapter : SummaryListAdapter<ObjectTypeDesignationSummary>
        {
            private readonly TypeDesignationListData _listData;

            public ItemSummaryAdapter(TypeDesignationListData listData)
            {
                _listData = listData;
            }

            protected override SummaryDef GetSummaryDefForItem(ObjectTypeDesignationSummary item) => _listData.GetSummaryDefForItem(item);
        }
    }
}
