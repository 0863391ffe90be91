/*
 * Loads one object's parameters, picked by a contract and a code, and pairs each with its latest
 * measurement as a summary for display. LoadData stores the contract and code, and GetData reads
 * them later. Setting TestPoint reloads the list through GetData for that test point. GetData
 * rebuilds the same Parameters instance under a deferred refresh and fills TestPointOptions only
 * while that collection is empty. NoParametersFound follows the parameter count, and the static
 * filters and comparers work on the summaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
	public sealed class ObjectParameterListData : ObservableBase
	{
		private string _mchCode;
		private string _mchContract;
		private readonly IDataHandler _dataHandler;
		private readonly IUiController _uiController;
		private readonly IUser _userInfo;
		private readonly ISettings _settings;
		
		public MobileObjectMeasurementRow[] Measurements { get; private set; }

		private ViewableCollection<ObjectParameterSummary> _parameters = new ViewableCollection<ObjectParameterSummary>();
		public ViewableCollection<ObjectParameterSummary> Parameters
		{
			get { return _parameters; }
			set
			{
				SetProperty(ref _parameters, value);
			}
		}

		private SelectableItem<string> _testPoint;
		public SelectableItem<string> TestPoint
		{
			get { return _testPoint; }
			set
			{
				SetProperty(ref _testPoint, value);
				// Each assignment starts a reload for the chosen test point, and the setter
				// returns before the reload finishes. The "show all" option carries a null value,
				// which is the same argument LoadData's first load passes.
				GetTestPointData(value.Value);
			}
		}
		
		private ObjectParameterSummary _selectedParameter;
		public ObjectParameterSummary SelectedParameter
		{
			get { return _selectedParameter; }
			set
			{
				SetProperty(ref _selectedParameter, value);
			}
		}
		
		private ObservableCollection<SelectableItem<string>> _testPointOptions = new ObservableCollection<SelectableItem<string>>();
		public ObservableCollection<SelectableItem<string>> TestPointOptions
		{
			get { return _testPointOptions; }
			set
			{
				if (_testPointOptions == value) return;
				_testPointOptions = value;
				OnPropertyChanged(() => TestPointOptions);
			}
		}

		private bool _noParametersFound;
		public bool NoParametersFound
		{
			get { return _noParametersFound; }
			set
			{
				if (_noParametersFound == value) return;
				_noParametersFound = value;
				OnPropertyChanged(() => NoParametersFound);
			}
		}

		public ObjectParameterListData(IDataHandler workOrderDataHandler, IUiController uiController, IUser userInfo, ILocalProfile localProfile)
		{
			_dataHandler = workOrderDataHandler;
			_uiController = uiController;
			_userInfo = userInfo;
			_settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");

			// The handler is attached to the instance created with the field. GetData clears and
			// refills that same instance and assigns it back, so the subscription stays in place
			// across reloads.
			Parameters.CollectionChanged += Parameters_CollectionChanged;
		}

		private void Parameters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// This goes true whenever the collection becomes empty, including when a reload finds
			// no parameters.
			NoParametersFound = ((ViewableCollection<ObjectParameterSummary>)sender).Count == 0;
		}

		public async Task LoadData(string mchContract, string mchCode)
		{
			// These are kept so that later reloads started from TestPoint query the same object.
			_mchContract = mchContract;
			_mchCode = mchCode;
			await GetData();
		}

		private async Task GetData(string testPointID = null)
		{
			IEnumerable<ObjParameter> objects = await _dataHandler.GetObjectsParametersAsync(_mchContract, _mchCode, testPointID);
			// Measurements are fetched for the whole object without the test point filter. The
			// loop below then matches them to each parameter.
			Measurements = (await _dataHandler.GetMobileObjectMeasurementsAsync(_mchContract, _mchCode)).ToArray();

			using (Parameters.DeferRefresh())
			{
				var temp = Parameters;
				Parameters = null;

				temp.Clear();

				if (objects != null)
				{
					foreach (ObjParameter item in objects)
					{
						// Parameters without a test point match measurements whose TestPointId is
						// "*". Of the matches, the one with the latest RegDate wins: with dates on
						// day 1 and day 3, the day 3 row is used. The result is null when nothing
						// matches.
						var lastMeasurement = Measurements?
							.Where(x => x.TestPointId == (item.TestPoint == null ? "*" : item.TestPoint.TestPointId) 
							            && x.ParameterCode == item.ObjParam.ParameterCode)
							.OrderByDescending(x => x.RegDate).FirstOrDefault();
						
						temp.Add(new ObjectParameterSummary(item.TestPoint, item.ObjParam, item.Param, lastMeasurement));
					}
				}
				Parameters = temp;
			}

			// Options are built only after a load that returned parameters, and only once. Later
			// test point reloads leave them unchanged.
			if (objects == null || _testPointOptions.Count != 0) return;
			foreach (EquipmentObjectTestPntRow item in await _dataHandler.GetObjectsTestPointsAsync(_mchContract, _mchCode))
				_testPointOptions.Add(new SelectableItem<string>(item.Description, item.TestPointId));

			// "Show all" goes first only when there are at least two test points. Its null value
			// makes selecting it reload without a test point filter.
			if (_testPointOptions.Count > 1)
				_testPointOptions.Insert(0, new SelectableItem<string>(Resources.ShowAllTestPoints, null));
		}

		private async void GetTestPointData(string testPointId)
		{
			await GetData(testPointId);
		}

		/// <summary>
		/// Unknown, and any value not listed, leaves include false. A measurement without a RegDate
		/// passes neither date filter, and both date filters compare calendar days against the
		/// local date.
		/// </summary>
		private static bool FilterMeasurement(ObjectParameterSummary item, MeasurementFilter selectedType)
		{
			bool include = false;
			switch (selectedType)
			{
				case MeasurementFilter.ActionTestPoint:
					include = item.TestPoint != null;
					break;
				case MeasurementFilter.NotToday:
					include = item.LastMeasurement != null && (item.LastMeasurement.RegDate.HasValue && item.LastMeasurement.RegDate.Value.Date != DateTime.Now.Date);
					break;
				case MeasurementFilter.TodayOnly:
					include = item.LastMeasurement != null && (item.LastMeasurement.RegDate.HasValue && item.LastMeasurement.RegDate.Value.Date == DateTime.Now.Date);
					break;
				case MeasurementFilter.NeverEntered:
					include = item.LastMeasurement == null;
					break;
				case MeasurementFilter.Unknown:
					break;
			}

			return include;
		}

		/// <summary>
		/// Single-argument wrappers let each filter be passed where a predicate over one summary is
		/// expected.
		/// </summary>
		public static bool FilterNotToday(ObjectParameterSummary item) { return FilterMeasurement(item, MeasurementFilter.NotToday); }
		public static bool FilterTodayOnly(ObjectParameterSummary item) { return FilterMeasurement(item, MeasurementFilter.TodayOnly); }
		public static bool FilterNeverEntered(ObjectParameterSummary item) { return FilterMeasurement(item, MeasurementFilter.NeverEntered); }
		public static bool FilterActionTestPoint(ObjectParameterSummary item) { return FilterMeasurement(item, MeasurementFilter.ActionTestPoint); }

		#region Comparers

		/// <summary>
		/// Null and empty strings sort after non-empty ones, so "" against "A" returns 1. Equal
		/// strings fall back to RegDate ascending, with null dates first. Both summaries must have
		/// a LastMeasurement whenever their values tie.
		/// </summary>
		private static int Compare(ObjectParameterSummary x, string xValue, ObjectParameterSummary y, string yValue)
		{
			if (xValue == null) xValue = string.Empty;
			if (yValue == null) yValue = string.Empty;
			if (string.IsNullOrEmpty(xValue) && !string.IsNullOrEmpty(yValue)) return 1;
			if (string.IsNullOrEmpty(yValue) && !string.IsNullOrEmpty(xValue)) return -1;
			int result = string.Compare(xValue, yValue, StringComparison.CurrentCulture);
			if (result != 0)
				return result;
			
			return Comparer<DateTime?>.Default.Compare(x.LastMeasurement.RegDate, y.LastMeasurement.RegDate);
		}

		/// <summary>
		/// Values that are not equal order numerically. Equal values fall back to RegDate, which
		/// again needs a LastMeasurement on both summaries.
		/// </summary>
		private static int Compare(ObjectParameterSummary x, double xValue, ObjectParameterSummary y, double yValue)
		{
			if (!Equals(xValue, yValue))
				return xValue.CompareTo(yValue);
			
			return Comparer<DateTime?>.Default.Compare(x.LastMeasurement.RegDate, y.LastMeasurement.RegDate);
		}

		#endregion
	}
}
