/*
 * Lists the measurement parameters of one equipment object and opens a new-measurement screen for
 * the chosen parameter. The object's code and contract come from the navigation parameter. If the
 * code is missing, they are looked up from a source connection row key. Initialize fills the
 * injected services and the list-data helper, and sets the sort order. OnStart then reloads the
 * list each time the activity starts. The selection handler reuses the loaded measurements to pick
 * a meter id for the new reading.
 */
using System;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Android.App;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    [Activity()]
    internal class ObjectMeasurementList : SummaryListActivity<Core.Summaries.ObjectParameterSummary>
    {
        private Data.Interfaces.IDataHandler _data;

        private INavigationService _navigationService;
        private Data.Interfaces.IUser _user;
        private IEventAggregator _eventAggregator;

        private Core.Lists.ObjectParameterListData _listData;

        /// <summary>
        /// Resolver.BuildUp runs after the base creation. It is expected to call the Unity
        /// injection method Initialize, which sets every field used by OnStart and item selection.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Localisation.Properties.Resources.Measurements;

            Resolver.BuildUp(this);
        }

        /// <summary>
        /// Builds the list-data helper from the same data handler, user and profile. It also
        /// installs the sort, so items added later by LoadData come out ordered.
        /// </summary>
        [Unity.InjectionMethod]
        public void Initialize(Data.Interfaces.IDataHandler data, WelriVio.Framework.UI.IUiController uiController,
            INavigationService navigationService, Data.Interfaces.IUser userInfo, WelriVio.Framework.Profiles.ILocalProfile localProfile,
            IEventAggregator eventAggregator)
        {
            base.Initialize(uiController);

            _data = data;
            _navigationService = navigationService;
            _user = userInfo;
            _eventAggregator = eventAggregator;
            _listData = new Core.Lists.ObjectParameterListData(_data, uiController, _user, localProfile);

            Items.Sort = ParameterSort;
        }

        /// <summary>
        /// Sorts by test point id first. A missing test point counts as an empty id, so such rows
        /// come first. Within one test point it sorts by parameter description. If either side has
        /// no Parameter, it compares the object parameter codes instead. For example, two rows at
        /// test point "A", one without Parameter, are ordered by their ParameterCode values.
        /// </summary>
        private int ParameterSort(Core.Summaries.ObjectParameterSummary a, Core.Summaries.ObjectParameterSummary b)
        {
            string id1 = (a.TestPoint == null) ? string.Empty : a.TestPoint.TestPointId;
            string id2 = (b.TestPoint == null) ? string.Empty : b.TestPoint.TestPointId;
            int res = System.Collections.Generic.Comparer<string>.Default.Compare(id1, id2);
            if (res != 0) return res;

            if (a.Parameter == null || b.Parameter == null)
            {
                return System.Collections.Generic.Comparer<string>.Default.Compare(a.ObjParameter.ParameterCode, b.ObjParameter.ParameterCode);
            }

            return System.Collections.Generic.Comparer<string>.Default.Compare(a.Parameter.Description, b.Parameter.Description);
        }

        /// <summary>
        /// Reloading on every start refreshes the list when the user comes back from the
        /// measurement screen.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            LoadData();
        }

        /// <summary>
        /// Async void, so exceptions are not returned to the caller, and OnStart does not wait for
        /// the load.
        /// </summary>
        public async void LoadData()
        {
            var navParams = NavigationHelper.GetNavigationParameter<Data.NavParams.ObjectNavParam>(Intent);

            var mchCode = navParams.MchCode;
            var mchContract = navParams.MchContract;

            // Falls back to looking up the equipment object only when no code was passed. If that
            // lookup finds nothing, code and contract stay null and are still passed to the load.
            if (mchCode == null && navParams.SourceObjConnRowkey != null)
            {
                var equipObj = await _data.GetEquipmentObjectFromRowKeyAsync(navParams.SourceObjConnRowkey);

                mchCode = equipObj?.MchCode;
                mchContract = equipObj?.Contract;
            }

            ProgressBar.Visibility = Android.Views.ViewStates.Visible;

            await _listData.LoadData(mchContract, mchCode);

            // DeferRefresh batches the clear and re-add into one refresh of the list view.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var item in _listData.Parameters)
                    Items.Add(item);
            }

            ProgressBar.Visibility = Android.Views.ViewStates.Gone;
        }
        
        protected override void OnItemSelected(Core.Summaries.ObjectParameterSummary item)
        {
            // The sequence passed is one below the last stored ValuesSeq, so a last ValuesSeq of 5
            // gives 4. With no last measurement it gives -1.
            var lastMeasurement = item.LastMeasurement?.ValuesSeq - 1 ?? -1;
            var parameterCode = item.Parameter?.ParameterCode ?? item.ObjParameter.ParameterCode;
            var testPntSeq = item.TestPoint?.TestPntSeq ?? item.ObjParameter.TestPntSeq;
            // Picks the meter id from the newest measurement, by RegDate, for the same parameter
            // and test point that has a meter. If there is none, it is null.
            var meterId = _listData.Measurements.Where(x => x.ParameterCode == parameterCode && x.TestPntSeq == testPntSeq && x.MeterId != null).OrderByDescending(x => x.RegDate).Select(x => x.MeterId).FirstOrDefault();

            // Passes both the resolved code and sequence and the object parameter's own values.
            // These differ when Parameter or TestPoint supplied them.
            var navParams = Data.NavParams.MeasurementNavParam.ForNewMeasurement(parameterCode, testPntSeq, lastMeasurement, meterId, item.ObjParameter.ParameterCode, item.ObjParameter.TestPntSeq, item.ObjParameter.MeterFlipValue);
            _navigationService.NavigateTo<MeasurementsTabs, Data.NavParams.MeasurementNavParam>(navParams);
        }
    }
}
