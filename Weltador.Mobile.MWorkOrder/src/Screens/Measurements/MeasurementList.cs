/*
 * Lists recorded measurements in date sections, newest first, and opens a screen for entering the
 * next value when one is picked. Resolver.BuildUp in OnCreate calls Initialize, which builds the
 * list data helper, fixes the section and sort rules, and remembers the work task the screen was
 * opened from, if any. Each OnStart reloads: LoadData fetches that task when present, has the list
 * data load for it or for no task, and copies the resulting measures into Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Utils;
using WelriVio.Framework;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Microsoft.Practices.ObjectBuilder2;
using Unity;
using WelriVio.UI.Helpers;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    [Activity]
    public class MeasurementList : SummaryListActivity<MeasurementSummary>
    {
        private IDataHandler _data;
        private INavigationService _navigationService;
        private IUser _user;
        private MeasurementListData _listData;
        /// <summary>
        /// Null when the intent carries no execution-instances parameter; LoadData then loads
        /// without a task.
        /// </summary>
        private WorkTaskKey _origin;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Measurements;
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, INavigationService navigationService, IUser userInfo,
            ILocalProfile localProfile)
        {
            base.Initialize(uiController);
            _data = data;
            _navigationService = navigationService;
            _user = userInfo;
            _listData = new MeasurementListData(_data, uiController, _user, localProfile);

            // The reference days are captured once here, so section titles stay tied to the day
            // Initialize ran even if the screen stays open past midnight.
            var today = DateTime.Today;
            var yesterday = today.AddDays(-1).Date;
            var startOfWeek = DateUtils.StartOfWeek(today);

            SectionSelector = x => DateNameSection.Create(x.Measurement.RegDate, today, yesterday, startOfWeek);

            // Negating the default comparer puts the newest RegDate first; that comparer treats
            // null as smaller than any date, so rows without a date end up last.
            Items.Sort = (x, y) => -Comparer<DateTime?>.Default.Compare(x.Measurement.RegDate, y.Measurement.RegDate);

            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
            if (navParam != null)
            {
                _origin = navParam.SelectedWorkTaskKey;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            LoadData();
        }

        private async void LoadData()
        {
            ProgressBar.Visibility = Android.Views.ViewStates.Visible;

            if (_origin != null)
            {
                var task = await _data.GetTaskAsync(_origin.TaskSeq);
                await _listData.LoadData(task);
            }
            else
            {
                await _listData.LoadData(null);
            }

            // DeferRefresh batches the clear and the adds so the list refreshes once rather than
            // for every item.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                _listData.Measures.ForEach(x =>
                {
                    Items.Add(x);
                });
            }
            ProgressBar.Visibility = Android.Views.ViewStates.Gone;
        }

        protected override async void OnItemSelected(MeasurementSummary item)
        {
            // The new entry takes the next value sequence after the picked row; for example,
            // ValuesSeq 4 gives 5.
            var valueSeq = item.Measurement.ValuesSeq + 1;
            var meterId = item.Measurement.MeterId;
            // SingleOrDefault yields null when no parameter matches the code and throws when more
            // than one does.
            var objParam = (await _data.GetObjectsParametersAsync(item.EquipmentObject.Contract, item.EquipmentObject.MchCode,
                item.Measurement.TestPointId))
                .SingleOrDefault(x =>
                    x.Param.ParameterCode == item.Measurement.ParameterCode);

            var navParam = MeasurementNavParam.ForNewMeasurement(item.Measurement.ParameterCode,
                item.Measurement.TestPntSeq, valueSeq, meterId, item.Measurement.ParameterCode, item.Measurement.TestPntSeq, item.Measurement.MeterFlipValue);
            _navigationService.NavigateTo<MeasurementsTabs, MeasurementNavParam>(navParam);
        }

        /// <summary>
        /// Builds the section title for a measurement date and carries a SectionId that orders
        /// sections: 0 for today, 1 for yesterday, 2 for earlier this week, a per-month value for
        /// older or future dates, and 99999 for no date.
        /// </summary>
        private struct DateNameSection : IComparable
        {
            private DateTime? Date;
            private string Title;
            private int SectionId;
            private DateTime Today;
            private DateTime Yesterday;
            private DateTime StartOfWeek;

            public static string Create(DateTime? date, DateTime today, DateTime yesterday, DateTime startOfWeek)
            {
                var section = new DateNameSection();
                section.Date = date?.Date;
                section.Today = today;
                section.Yesterday = yesterday;
                section.StartOfWeek = startOfWeek;

                if (date == null)
                {
                    section.Title = Localisation.Properties.Resources.NoDate;
                    section.SectionId = 99999;
                }
                else if (date.Value.Date == today)
                {
                    section.Title = Localisation.Properties.Resources.Today;
                    section.SectionId = 0;
                }
                else if (date.Value.Date == yesterday)
                {
                    section.Title = Localisation.Properties.Resources.Yesterday;
                    section.SectionId = 1;

                }
                else if (date.Value.Date >= startOfWeek && date.Value.Date < yesterday)
                {
                    // Only dates from the start of the week up to the day before yesterday land
                    // here; if the week starts today or yesterday, this section stays empty.
                    section.Title = Localisation.Properties.Resources.ThisWeek;
                    section.SectionId = 2;
                }
                else
                {
                    if (section.Date.Value.Year == DateTime.Now.Year) // No need to display year if this year
                    {
                        section.Title = DateUtils.ToMonthName(section.Date.Value);
                    }
                    else
                    {
                        section.Title = DateUtils.ToMonthNameWithYear(section.Date.Value);
                    }

                    // Later months get smaller ids: one month later lowers the id by 1 and one
                    // year later by 12. Compared through CompareTo, newer months therefore sort
                    // ahead of older ones, and for present-day years they stay between the fixed
                    // ids 2 and 99999.
                    section.SectionId = 99999 - (section.Date.Value.Year * 12) - section.Date.Value.Month;
                }

                return section.Title;
            }

            public override string ToString()
            {
                return Title;
            }

            public int CompareTo(object obj)
            {
                var that = (DateNameSection)obj;
                // Sections compare only by SectionId, ascending, so Today precedes Yesterday, then
                // This week, then months, with No date last.
                return Comparer<int>.Default.Compare(SectionId, that.SectionId);
            }
        }
    }
}
