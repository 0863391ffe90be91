/*
 * Shows registered measurements as a sorted list and as four date buckets. Loaded measurements
 * become summaries in Items, and every change to Items rebuilds the Today, Yesterday, This week
 * and Previous groups from scratch. Each rebuild swaps in a new Groups collection, so bound views
 * get one property change per rebuild. Items sort newest first, and picking one navigates to
 * object detail for its contract and MchCode.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels;
using WelriVio.UI.Navigation;
using WelriVio.UI.Summaries;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using System.Collections.Specialized;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Profiles;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Measurements
{
    /// <summary>
    /// View model responisble for managing the measurements for a given work order task
    /// </summary>
    public class MeasurementsPageViewModel
        : ListPageViewModel<MeasurementSummary>, INavigationAware
    {
        private ObservableCollection<GroupItems> _groupItems;
        /// <summary>
        /// Replaced as a whole rather than edited in place; the reference check means only a new
        /// collection raises the change.
        /// </summary>
        public ObservableCollection<GroupItems> Groups
        {
            get { return _groupItems; }
            set
            {
                if (_groupItems != value)
                {
                    _groupItems = value;
                    OnPropertyChanged(() => Groups);
                }
            }
        }
        private readonly IDataHandler _dataHandler;
        private readonly IAppNavigationService _navigationService;

        /// <summary>
        /// CTOR - View model responisble for managing the measurements for a given work order task
        /// </summary>
        public MeasurementsPageViewModel(
            IDataHandler dataHandler,
            IAppNavigationService navigationService,
            ISummaryDefController summaryDefController,
            IAppPermissions permissions,
            ILocalProfile localProfile
        ) : base(navigationService, summaryDefController, localProfile, "", "Large", "Views/MeasurementsList")
        {
            _dataHandler = dataHandler;
            _navigationService = navigationService;
            // Subscribing here makes every add, remove or reset of Items rebuild the groups; until
            // the first change Groups stays null.
            Items.CollectionChanged += Items_CollectionChanged;
        }

        /// <inheritdoc />
        protected override async Task<IEnumerable<MeasurementSummary>> OnLoadItems()
        {
            var measurements = await _dataHandler.GetObjectMeasurementsAsync();
            // One summary per returned row, pairing the measurement with its equipment object, in
            // the order the rows are returned.
            var summaries = new List<MeasurementSummary>();
            foreach (var u in measurements)
                summaries.Add(new MeasurementSummary(u.Measurement, u.EquipmentObject));

            return summaries;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateGroups();
        }

        /// <summary>
        /// Builds four new buckets from the current Items by registration date, relative to the
        /// local clock and the current culture's first day of week. Measurements without a RegDate
        /// fall in no bucket.
        /// </summary>
        private void UpdateGroups()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;

            var today = DateTime.Now.Date;
            var yesterDay = DateTime.Now.AddDays(-1).Date;
            var day = DateTime.Now.DayOfWeek;

            // Subtracting DayOfWeek values gives an int that can be negative, so adding 7 before
            // the modulo keeps it in 0..6. Example: today Sunday (0) with weeks starting Monday
            // (1) gives (7 + -1) % 7 = 6, so the week began six days ago.
            var daysSinceStartOfWeek = (7 + (day - firstDayOfWeek)) % 7;
            var startOfWeek = DateTime.Now.AddDays(-daysSinceStartOfWeek).Date;
            var groupItemsList = new ObservableCollection<GroupItems>();
                        
            var firstGroup = new GroupItems
            {
                Measurements = new ObservableCollection<MeasurementSummary>(Items.Where(a => a.Measurement.RegDate.HasValue ? a.Measurement.RegDate.Value.Date == today : false)),
                Name = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Today
            };
            groupItemsList.Add(firstGroup);
            
            var midGroup = new GroupItems
            {
                Measurements = new ObservableCollection<MeasurementSummary>(Items.Where(a => a.Measurement.RegDate.HasValue ? a.Measurement.RegDate.Value.Date == yesterDay : false)),
                Name = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Yesterday
            };
            groupItemsList.Add(midGroup);

            // Runs from the start of the week up to the day before yesterday, so it never repeats
            // Today or Yesterday items. When the week began today or yesterday, this bucket is
            // empty.
            var midGroup2 = new GroupItems
            {
                Measurements = new ObservableCollection<MeasurementSummary>(Items.Where(a => a.Measurement.RegDate.HasValue ? a.Measurement.RegDate.Value.Date >= startOfWeek && a.Measurement.RegDate.Value.Date < yesterDay : false)),
                Name = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.ThisWeek
            };
            groupItemsList.Add(midGroup2);

            // The lifted comparisons are false for a null RegDate. The extra check against
            // yesterday keeps yesterday's items out when the week starts today. For example, on a
            // Monday with weeks starting Monday, startOfWeek is today, and only dates before
            // yesterday land here.
            var lastGroup = new GroupItems
            {
                Measurements = new ObservableCollection<MeasurementSummary>(Items.Where(a => a.Measurement.RegDate?.Date < startOfWeek && a.Measurement.RegDate?.Date < yesterDay)),
                Name = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Previous
            };
            groupItemsList.Add(lastGroup);

            Groups = groupItemsList;
        }

        /// <summary>
        /// Builds an object navigation parameter from the measurement's contract, MchCode and
        /// sequence, with the sequence converted to double.
        /// </summary>
        protected override void OnItemSelected(MeasurementSummary item)
        {
            var measurement = item.Measurement;
            var navParam = ObjectNavParam.FromMeasurement(measurement.Contract, measurement.MchCode, (double)measurement.ValuesSeq);
            _navigationService.NavigateToObjectDetail(navParam);
        }

        protected override int OnSortItem(MeasurementSummary a, MeasurementSummary b)
        {
            // The arguments are swapped so later dates come first. The default nullable comparer
            // treats null as smallest, so undated measurements sort last.
            return Comparer<DateTime?>.Default.Compare(b.Measurement.RegDate, a.Measurement.RegDate);
        }
    }

    /// <summary>
    /// A named bucket of measurements for grouped display. The constructor supplies an empty
    /// collection, so Measurements is non-null until it is replaced.
    /// </summary>
    public class GroupItems
    {
        public GroupItems()
        {
            Measurements = new ObservableCollection<MeasurementSummary>();
        }

        public string Name { get; set; }

        public ObservableCollection<MeasurementSummary> Measurements { get; set; }

        public MeasurementSummary SelectedMeasurement { get; set; }

        public Details.DetailDisplayState State { get; set; }
    }
}
