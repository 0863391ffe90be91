/*
 * Lists incoming transport tasks and adds a switch to each row so a task's stock can be received
 * straight from the list. The nested adapter wraps the base row view in a horizontal LinearLayout
 * with a SwitchCompat. It stores the row position in the switch's Tag and forwards switch clicks
 * to QuickReceive, which the activity wires up in Initialize. QuickReceive asks IStockMoveHandler
 * to update the task's stock. On success it removes the row; on failure it unchecks the switch.
 * Tapping the row itself opens IncomingTaskStockList for the task's Source.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Lists;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
    [Activity]
    public class IncomingTaskList : SummaryListActivity<IncomingTransportTasksListData, IncomingTransportTaskSummary>
    {
        private INavigationService _navigationService;
        private IStockMoveHandler _stockMoveHandler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.IncomingTransportTasks;

            Resolver.BuildUp(this);

            LoadData();
        }

        [InjectionMethod]
        public void Initialize(IUiController uiController, INavigationService navigationService, IncomingTransportTasksListData incomingTransportTasksListData, IStockMoveHandler stockMoveHandler)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            _stockMoveHandler = stockMoveHandler;
            ListData = incomingTransportTasksListData;

            // QuickReceive is a method group converted to EventHandler<int>, so the adapter calls
            // back into this activity with the clicked switch as sender and the row index as
            // argument.
            Adapter = new IncomingTaskListAdapter
            {
                SummaryDef = SummaryDef,
                QuickReceive = QuickReceive,
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            ListData.UpdateAsync();
        }

        /// <summary>
        /// This is async void because it is an event handler. The row is removed only after the
        /// update succeeds, so if the update throws or returns false, the item stays in the list.
        /// </summary>
        private async void QuickReceive(object o, int itemIndex)
        {
            // itemIndex is the switch's Tag, which GetItemView resets to the current row position
            // every time the row is bound.
            var item = Items[itemIndex];
            bool isUpdated;
            try
            {
                isUpdated = await _stockMoveHandler.UpdateIncomingTaskStockAsync(item.IncomingTransportTasks);
            }
            catch (Exception ex)
            {
                // The switch is turned back off so the row no longer looks received, and the
                // exception message is shown as a long toast.
                if (o is SwitchCompat swtch)
                    swtch.Checked = false;
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                return;
            }
            if (isUpdated)
                Items.Remove(item);
            else if (o is SwitchCompat swtch)
                swtch.Checked = false;
        }

        private async Task LoadData()
        {
            await ListData.LoadAsync();
        }

        protected override void OnItemSelected(IncomingTransportTaskSummary item)
        {
            // Only the task's Source is carried forward. IncomingTaskStockList passes it to its
            // list data's LoadAsync.
            var param = StockMoveNavParam.FromTransportTaskSource(item.IncomingTransportTask.Source);
            _navigationService.NavigateTo<IncomingTaskStockList, StockMoveNavParam>(param);
        }

        private class IncomingTaskListAdapter : SummaryListAdapter<IncomingTransportTaskSummary>
        {
            /// <summary>
            /// This is a public field, not an event. While it is null, switch clicks do nothing
            /// because of the ?.Invoke below.
            /// </summary>
            public EventHandler<int> QuickReceive;

            public override View GetItemView(IncomingTransportTaskSummary item, View convertView, ViewGroup parent,
                int itemPosition)
            {
                // A LinearLayout convertView is treated as a container built by the else branch.
                // Child 0 is rebound through the base adapter and put back at index 0, and the
                // switch at index 1 is kept.
                if (convertView is LinearLayout container)
                {
                    var subConvertView = base.GetItemView(item, container.GetChildAt(0), parent, itemPosition);
                    container.RemoveViewAt(0);
                    container.AddView(subConvertView, 0);
                }
                else
                {
                    // First use: the base row view and a new switch are placed side by side in a
                    // horizontal container.
                    container = new LinearLayout(parent.Context)
                    {
                        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent),
                        Orientation = Orientation.Horizontal,
                    };
                    var subConvertView = base.GetItemView(item, convertView, parent, itemPosition);
                    // Width 0 with weight 1 gives the base view all the width the switch does not
                    // take.
                    subConvertView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1);
                    container.AddView(subConvertView);
                    // The switch is made non-focusable so taps on the rest of the row can still
                    // reach the list's item selection.
                    var btn = new SwitchCompat(parent.Context)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                            ViewGroup.LayoutParams.WrapContent) {Gravity = GravityFlags.Center},
                        Focusable = false,
                    };
                    // The Tag is read at click time, not the captured itemPosition, so a recycled
                    // switch reports the row it is bound to now.
                    btn.Click += (sender, args) => QuickReceive?.Invoke(sender, (int) btn.Tag);
                    container.AddView(btn);
                }

                // Runs for both new and recycled rows. The switch is unchecked, hidden when
                // ShowQuickReceive is false, and retagged. For example, a switch recycled from row
                // 7 into row 2 then reports index 2.
                if (container.GetChildAt(1) is SwitchCompat swtch)
                {
                    swtch.Checked = false;
                    swtch.Visibility = item.ShowQuickReceive ? ViewStates.Visible : ViewStates.Gone;
                    swtch.Tag = itemPosition;
                }

                return container;
            }
        }
    }
}
