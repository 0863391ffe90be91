/*
 * Loads every equipment object from the data handler into a bindable list of ObjectSummary items,
 * and exposes an empty flag, a selected item and a text filter for a view to bind to. LoadData
 * hands off to GetObjectData, which refills the same collection instance while the property is
 * briefly null. The CollectionChanged handler set up in the constructor keeps NoObjectsFound in
 * step with the list's count. Setting UserFilter re-applies the collection's filter.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
	public sealed class ObjectInfoListData : ObservableBase
	{
		#region Declarations
		private readonly IDataHandler _dataHandler;
		private readonly IUiController _uiController;
		private readonly IUser _userInfo;
		private readonly ISettings _settings;
		#endregion

		#region Collections
		/// <summary>
		/// Created along with the object and reused by GetObjectData rather than replaced, so the
		/// CollectionChanged handler attached in the constructor stays on the list that is shown.
		/// </summary>
		private ViewableCollection<ObjectSummary> _objects = new ViewableCollection<ObjectSummary>();

		public ViewableCollection<ObjectSummary> Objects
		{
			get { return _objects; }
			set { SetProperty(ref _objects, value); }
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

		private ObjectSummary _selectedObject;
		public ObjectSummary SelectedObject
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

				// Objects is null while GetObjectData rebuilds it, so the filter is refreshed only
				// when a collection is assigned.
				if(Objects != null)
				{
					Objects.RefreshFilter();
				}
			}
		}
		#endregion

		#region Constructor
		public ObjectInfoListData(IDataHandler dataHandler, IUiController uiController, IUser userInfo, ILocalProfile localProfile)
		{
			_dataHandler = dataHandler;
			_uiController = uiController;
			_userInfo = userInfo;
			_settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");

			Objects.CollectionChanged += Objects_CollectionChanged;
		}
		#endregion

		#region Event handlers
		void Objects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Becomes true when the collection is emptied and false once it holds an item; the
			// setter raises a change only when the value flips.
			NoObjectsFound = (sender as ViewableCollection<ObjectSummary>).Count == 0;
		}
		#endregion

		#region Data methods
		public async Task LoadData()
		{
			await GetObjectData();
		}

		private async Task GetObjectData()
		{
			// get all objects
			var objectAddresses = await _dataHandler.GetEquipmentObjectAsync(null, "*", false);
			using(Objects.DeferRefresh())
			{
				var temp = Objects;

				// The property goes to null here and back to the same instance further down, so
				// bound views see two property changes around the rebuild.
				Objects = null;

				temp.Clear();

				// A null result is treated like no rows, and the list stays cleared.
				if(objectAddresses != null)
				{
					foreach(var obj in objectAddresses)
					{
						temp.Add(new ObjectSummary(obj.EquipmentObject, 0, obj.ObjectAddr));
					}
				}

				Objects = temp;
			}
		}
		#endregion
	}
}
