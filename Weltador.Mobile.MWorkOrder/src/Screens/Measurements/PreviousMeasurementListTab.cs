/*
 * Shows, in a tab, earlier measurements for the parameter and test point of the measurement named
 * in the hosting activity's navigation parameter. Injection creates the list-data helper and
 * starts the first load. Each MeasurementSavedEvent triggers another load, so a newly saved
 * reading appears without leaving the tab. Rows are shown newest first. Picking one opens that
 * reading on the MeasurementReading screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Framework;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Android.App;
using Android.Content;

using Prism.Events;
using WelriVio.UI.Controls;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    public class PreviousMeasurementListTab : SummaryListTab<Core.Summaries.MeasurementSummary>
    {

        private Data.Interfaces.IDataHandler _data;

        private INavigationService _navigationService;
        private Data.Interfaces.IUser _user;
        private IEventAggregator _eventAggregator;

        private Core.Lists.ParameterMeasurementListData _listData;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp must come before the subscription, because it is what sets _eventAggregator.
            // If that is still null, no subscription is made.
            Resolver.BuildUp(this);

            // Delivered on the UI thread because the handler rewrites the Items collection. It is
            // unsubscribed in OnDestroy with the same delegate.
            _eventAggregator?.GetEvent<Events.Events.MeasurementSavedEvent>().Subscribe(OnMeasurementSaved, Prism.Events.ThreadOption.UIThread);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _eventAggregator?.GetEvent<Events.Events.MeasurementSavedEvent>().Unsubscribe(OnMeasurementSaved);
        }

        public override Android.Views.View OnCreateTabView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.List, container, false);
        }

        [Unity.InjectionMethod]
        public void Initialize(Data.Interfaces.IDataHandler data, WelriVio.Framework.UI.IUiController uiController, 
            INavigationService navigationService, Data.Interfaces.IUser userInfo, WelriVio.Framework.Profiles.ILocalProfile localProfile,
            IEventAggregator eventAggregator)
        {
            // Loading starts here during injection, before the tab view exists. The null second
            // argument is passed through unchanged.
            base.Initialize(uiController, null);

            _data = data;

            _navigationService = navigationService;
            _user = userInfo;
            _eventAggregator = eventAggregator;

            _listData = new Core.Lists.ParameterMeasurementListData(_data, uiController, _user, localProfile);

            LoadData();
        }

        private void OnMeasurementSaved(Events.Events.MeasurementSavedEventArgs args)
        {
            LoadData();
        }

        /// <summary>
        /// First fetches the measurement from the navigation parameter only to learn its Object.
        /// That object, test point and parameter code then scope the list load.
        /// </summary>
        public async void LoadData()
        {
            var navParams = NavigationHelper.GetNavigationParameter<Data.NavParams.MeasurementNavParam>(Activity.Intent);

            var measurement = await _data.GetMeasurementData(navParams.ParameterCode, navParams.TestPntSeq, navParams.ValueSeq);
            await _listData.LoadData(measurement.Object, navParams.TestPntSeq, navParams.ParameterCode);

            using (Items.DeferRefresh())
            {
                Items.Clear();
                // Negating the default comparer gives descending RegDate. The default comparer
                // puts null first, so rows with no RegDate end up last. For example, dates 1 Mar,
                // null, 5 Mar show as 5 Mar, 1 Mar, null.
                foreach (var item in _listData.Measures.OrderBy(m => m.Measurement.RegDate, Comparer<DateTime?>.Create((a, b) => -Comparer<DateTime?>.Default.Compare(a, b))))
                    Items.Add(item);
            }
        }

        protected override void OnItemSelected(Core.Summaries.MeasurementSummary item)
        {
            // Builds the navigation parameter from the selected row's measurement, so the reading
            // screen opens that exact entry.
            _navigationService.NavigateTo<MeasurementReading, Data.NavParams.MeasurementNavParam>(Data.NavParams.MeasurementNavParam.FromReading(item.Measurement));
        }
    }
}
