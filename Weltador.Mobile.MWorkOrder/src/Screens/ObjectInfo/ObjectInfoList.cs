/*
 * Lists objects for the user, sorted by contract and then by object code. OnCreate runs injection,
 * which calls Initialize to store the services, build the list data loader and set the sort. The
 * loader is rerun on every OnStart, and its result replaces the displayed items. Selecting an item
 * opens the object's tab screen.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI.Summaries;
using WelriVio.UI.Services;
using Unity;
using System;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    [Activity]
    public class ObjectInfoList : SummaryListActivity<ObjectSummary>
    {
        private IDataHandler _data;
        private INavigationService _navigationService;
        private IUser _user;
        private ObjectInfoListData _listData;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Objects;
            Resolver.BuildUp(this);
            // The adapter is created after BuildUp, once injection has set up the list.
            Adapter = new SummaryListAdapter<ObjectSummary>() { SummaryDef = SummaryDef };
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, INavigationService navigationService, IUser userInfo, ILocalProfile localProfile)
        {
            // Calls the base overload that takes only the UI controller, before the
            // screen-specific fields are set.
            Initialize(uiController);
            _data = data;
            _navigationService = navigationService;
            _user = userInfo;
            _listData = new ObjectInfoListData(_data, uiController, _user, localProfile);
            // Sorts by contract first and uses the code only to break ties. For example, ("A","Z")
            // comes before ("B","A"), and ("A","1") comes before ("A","2").
            // Comparer<string>.Default places nulls first.
            Items.Sort = (a, b) =>
                {
                    int contractCompare = Comparer<string>.Default.Compare(a.Object.Contract, b.Object.Contract);
                    if (contractCompare != 0)
                    {
                        return contractCompare;
                    }
                    return Comparer<string>.Default.Compare(a.Object.MchCode, b.Object.MchCode);
                };
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Reloading in OnStart refreshes the list each time the activity becomes visible
            // again, for example after returning from an object's tabs.
            LoadData();
        }

        private async void LoadData()
        {
            ProgressBar.Visibility = ViewStates.Visible;

            await _listData.LoadData();

            using (Items.DeferRefresh())
            {
                // Clearing first means a repeated OnStart replaces the items instead of adding
                // duplicates; both steps run inside the deferred-refresh scope.
                Items.Clear();
                foreach (var item in _listData.Objects)
                {
                    Items.Add(item);
                }
            }

            ProgressBar.Visibility = ViewStates.Gone;
        }

        protected override void OnItemSelected(ObjectSummary item)
        {
            // A null selection is ignored.
            if (item != null)
            {
                _navigationService.NavigateTo<ObjectInfoTabs, ObjectNavParam>(ObjectNavParam.FromObject(item.Object.Contract, item.Object.MchCode));
            }
        }
    }
}
