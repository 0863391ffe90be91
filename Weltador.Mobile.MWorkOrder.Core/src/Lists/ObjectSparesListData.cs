/*
 * Loads the spare parts of one object, identified by a contract and mchCode pair, into a bindable
 * list with one ObjectSparesSummary per EquipmentObjectSpareRow. LoadData passes both values
 * straight to GetObjectData, which refills the existing SpareObjects instance while the property
 * is briefly null. A CollectionChanged handler set up in the constructor keeps NoObjectsFound
 * equal to whether the list is empty. Setting UserFilter re-applies the collection filter whenever
 * a list is assigned.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
	public sealed class ObjectSparesListData : ObservableBase
	{
		#region Declarations
		private readonly IDataHandler _dataHandler;
		private readonly IUiController _uiController;
		private readonly IUser _userInfo;
		private readonly ISettings _settings;
		#endregion

		#region Collections
		/// <summary>
		/// Only this first instance has the CollectionChanged handler. The loader reuses it, so
		/// NoObjectsFound keeps tracking the rows shown.
		/// </summary>
		private ViewableCollection<ObjectSparesSummary> _spareObjects = new ViewableCollection<ObjectSparesSummary>();

		public ViewableCollection<ObjectSparesSummary> SpareObjects
		{
			get { return _spareObjects; }
			set { SetProperty(ref _spareObjects, value); }
		}
		#endregion

		#region Data members
		private bool _noObjectsFound;

		public bool NoObjectsFound
		{
			get { return _noObjectsFound; }
			set
			{
				if(_noObjectsFound != value)
				{
					_noObjectsFound = value;

					OnPropertyChanged(() => NoObjectsFound);
				}
			}
		}

		private ObjectSparesSummary _selectedObject;
		public ObjectSparesSummary SelectedObject
		{
			get { return _selectedObject; }
			set { SetProperty(ref _selectedObject, value); }
		}

		private string _userFilter;
		public string UserFilter
		{
			get { return _userFilter; }
			set
			{
				SetProperty(ref _userFilter, value);

				if(SpareObjects != null)
				{
					SpareObjects.RefreshFilter();
				}
			}
		}
		#endregion

		#region Constructor
		public ObjectSparesListData(IDataHandler dataHandler, IUiController uiController, IUser userInfo, ILocalProfile localProfile)
		{
			_dataHandler = dataHandler;
			_uiController = uiController;
			_userInfo = userInfo;
			// Reads the same Views/WorkOrderList settings sub-group as ObjectInfoListData.
			_settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");

			SpareObjects.CollectionChanged += SpareObjects_CollectionChanged;
		}
		#endregion

		#region Event handlers
		void SpareObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			NoObjectsFound = (sender as ViewableCollection<ObjectSparesSummary>).Count == 0;
		}
		#endregion

		#region Data methods
		public async Task LoadData(string contract, string mchCode)
		{
			await GetObjectData(contract, mchCode);
		}

		private async Task GetObjectData(string contract, string mchCode)
		{
			// get all objects
			var objectSpares = await _dataHandler.GetObjectSparePartsAsync(contract, mchCode);
			using(SpareObjects.DeferRefresh())
			{
				var temp = SpareObjects;

				// While the property is null, UserFilter skips RefreshFilter during the rebuild;
				// the same instance is put back after the loop.
				SpareObjects = null;

				temp.Clear();

				// A null result from GetObjectSparePartsAsync leaves the list cleared, the same as
				// no rows.
				if(objectSpares != null)
				{
					foreach(EquipmentObjectSpareRow obj in objectSpares)
					{
						temp.Add(new ObjectSparesSummary(obj));
					}
				}

				SpareObjects = temp;
			}
		}
		#endregion
	}
}
