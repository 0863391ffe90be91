/*
 * Lists equipment objects and navigates to an object's detail view when the user selects one.
 * UseBatchLoading chooses between two loads: a data loader fed with UserFilter that supports
 * cancellation, or a full fetch that also keeps every summary in AllItems. After a full reload the
 * previous selection is found again by RowId and restored with _restoringSelection set, so
 * restoring it does not navigate.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Data;
using WelriVio.UI.Lists;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.ObjectDetails
{
    public class ObjectsListData : ListData<ObjectSummary>
	{
		private readonly IDataHandler _data;
		private readonly IAppNavigationService _navigationService;
        /// <summary>
        /// True only while OnUpdateAsync assigns the restored selection; OnSelectedItemChanged
        /// reads it to skip navigation.
        /// </summary>
        private bool _restoringSelection;

        public ObjectsListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator, IAppNavigationService navigationService)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _navigationService = navigationService;
        }
        
        public bool UseBatchLoading { get; set; }

        /// <summary>
        /// Set only by the full load, to an empty array when no structure comes back; the batch
        /// load leaves it unchanged.
        /// </summary>
        public ObjectSummary[] AllItems { get; private set; }

        bool _focusKeyboard;
        public bool FocusKeyboard
        {
            get { return _focusKeyboard; }
            set{ SetProperty(ref _focusKeyboard, value); }
        }

        string _userFilter;
        public string UserFilter
        {
            get { return _userFilter; }
            set 
            {
                if (_userFilter != value)
                {
                    _userFilter = value;
                    OnPropertyChanged(() => UserFilter);
                    // Runs after the notification; in batch mode UserFilter also goes into the
                    // data query, which only happens on the next update.
                    RefreshFilter();
                }
            }
        }

        public async Task LoadAsync()
        {
            await UpdateAsync(true);
        }

        protected override async Task OnUpdateAsync(System.Threading.CancellationToken cancelToken)
        {
            if (UseBatchLoading)
            {
                // Items are cleared without DeferRefresh here, and the loader uses
                // IsSelectedItemPredicate to recognise the previously selected object among the
                // new items.
                Items.Clear();
                var dataLoader = _data.GetEquipmentObjectsBatch(UserFilter, null).Select(x => new ObjectSummary(x));
                await AddDataLoaderItemsAsync(dataLoader, cancelToken, IsSelectedItemPredicate);
            }
            else
            {
                await OnUpdateAsync();
            }
        }

        bool IsSelectedItemPredicate(ObjectSummary objectSummary)
        {
            // Matching is by RowId, so a new summary built from the same row counts as the
            // selected one.
            return SelectedItem != null && objectSummary.Object?.RowId == SelectedItem.Object.RowId;
        }

        protected override async Task OnUpdateAsync()
        {
            long? previousRowId = null;
            if (SelectedItem != null)
            {
                previousRowId = SelectedItem.Object.RowId;
            }
            var structure = await _data.GetEquipmentObjectAsync(null, "*", false);
            // Select is lazy; the summaries are built once, by ToArray below, and Items and
            // AllItems share those same instances.
            var items = structure?.Select(x => new ObjectSummary(x.EquipmentObject, 0, x.ObjectAddr));

            ObjectSummary matchingSelectedItem = null;
            using (Items.DeferRefresh())
            {
                Items.Clear();

                // Returning inside the using skips the selection restore below and leaves Items
                // empty.
                if (structure == null)
                {
                    AllItems = new ObjectSummary[] { };
                    return;
                }
                AllItems = items.ToArray();
                foreach (var item in AllItems)
                {
                    Items.Add(item);
                    // Identify the equipment object that needs selecting
                    if (item.Object.RowId == previousRowId)
                    {
                        // If several objects share the RowId, the last one wins.
                        matchingSelectedItem = item;
                    }
                }
            }

            // Set after DeferRefresh is disposed so the list has been refreshed before selection
            // is restored without navigating; it becomes null when the old row is gone.
            _restoringSelection = true;
            // The finally block resets the flag even when the selection change handler throws, so
            // later user selections still navigate.
            try
            {
                SelectedItem = matchingSelectedItem;
            }
            finally
            {
                _restoringSelection = false;
            }
        }

        /// <summary>
        /// Every non-null selection navigates, except the re-selection made by OnUpdateAsync after a reload.
        /// </summary>
        protected override void OnSelectedItemChanged()
		{
            base.OnSelectedItemChanged();
			if (SelectedItem != null && !_restoringSelection)
			{
                var param = ObjectNavParam.FromObject(SelectedItem.Object.Contract, SelectedItem.Object.MchCode);
                _navigationService.NavigateToObjectDetail(param);

			}
		}
    }
}
