/*
 * Shows the current user's execution instances as a sortable summary list and opens the tabbed
 * detail screen for a tapped row. Unity fills the dependencies and list data through the injection
 * method while OnCreate runs, and each OnStart reloads the data and rebuilds the adapter. The sort
 * button opens a dialog listing the sort options, with the active one marked. The chosen option
 * comes back through OnSortSelected, which updates the list data's sort type and direction and
 * redraws the button icon.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Graphics.Drawable;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Unity;
using Prism.Logging;
using ActionMenuItem = WelriVio.UI.Controls.ActionMenuItem;
using ItemClickEventArgs = Android.Widget.AdapterView.ItemClickEventArgs;
using Strings = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    [Activity]
    class ExecutionInstanceList : SummaryListActivity<ExecutionInstanceListData, ExecutionInstanceSummary>
    {
        /// <summary>
        /// Assigned by the injection method and used only to open the detail screen.
        /// </summary>
        private INavigationService _navigationService;
        private ExecutionInstancesNavParam _navParam;
        /// <summary>
        /// Rebuilt from the profile settings on each row tap.
        /// </summary>
        private RecentDataStore _rds;
        private ILocalProfile _localProfile;
        private IDialogService _dialogService;
        /// <summary>
        /// Kept so its Id can find the matching toolbar menu entry when the icon is redrawn.
        /// </summary>
        private ActionMenuItem _sortButton;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.Title = Strings.MyWork;
            // Unity's BuildUp runs the InjectionMethod below, so ListData is set before the sort
            // handler or LoadData read it.
            Resolver.BuildUp(this);

            _sortButton = new ActionMenuItem(Strings.Sort)
            {
                ShowAsAction = ShowAsAction.Always,
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_sorting_descending),
                TintColor = Resource.Color.white,
                OnSelected = (item, menuItem) => {

                    // The dialog's check-mark icon reflects the current direction and is tinted
                    // baby blue, unlike the white toolbar icon. Mutate keeps this tint off other
                    // users of the same drawable.
                    var dr = VectorDrawableCompat.Create(Resources, ListData.SortDescending ? Resource.Drawable.ic_sorting_descending : Resource.Drawable.ic_sorting_ascending, Theme).Mutate();
                    DrawableCompat.SetTint(dr, ContextCompat.GetColor(this, Resource.Color.baby_blue));
                    
                    // The selection comes back through OnSortSelected. A cancelled dialog passes
                    // null.
                    DialogHandler.ShowDialog<SelectableItem<SortingType>, SortingSelectorDialog>("sortSelectorDialog", 
                        OnSortSelected, 
                        dialog => {
                            dialog.SelectableItems = ListData.SortingOptions;
                            dialog.SelectedItem = ListData.SortType;
                            dialog.Title = Strings.SortBy;
                            dialog.SelectedIcon = dr; }, false);
                }
            };
            AddBottomMenuItem(_sortButton);
        }

        [InjectionMethod]
        public void Initialize(ExecutionInstanceListData listData, IUiController uiController, INavigationService navigationService, ILocalProfile localProfile, IDialogService dialogService)
        {
            // Passes null for the second argument of the base Initialize.
            Initialize(uiController, null);

            _navigationService = navigationService;
            _localProfile = localProfile;
            ListData = listData;
            _dialogService = dialogService;

            // The navigation parameter is optional. Without one the list data keeps its own
            // defaults.
            _navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(this.Intent);
            if (_navParam != null)
            {
                ListData.SpecifyNavParam(_navParam);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs on every start, so returning to this screen reloads the list and replaces the
            // adapter.
            LoadData();
        }

        /// <summary>
        /// The adapter is created only after the load completes, so rows bind to loaded data. The
        /// sort icon is then synced to the loaded direction.
        /// </summary>
        private async void LoadData()
        {
            await ListData.LoadAsync();
            Adapter = new ExecutionInstanceListAdapter
            {
                SummaryDef = SummaryDef
            };

            UpdateSortButtonImage();
        }

        class ExecutionInstanceListAdapter : SummaryListAdapter<ExecutionInstanceSummary>
        {
            public override View GetItemView(ExecutionInstanceSummary item, View convertView, ViewGroup parent, int itemPosition)
            {
                var sp = convertView as SummaryPanelContainer;
                // Transparent by default. It stays transparent when the item is null or its state
                // colour is plain white.
                var color = UmaColor.FromArgb(0,0,0,0);
                if (sp == null)
                {
                    sp = new SummaryPanelContainer(parent.Context);
                }

                if (item != null)
                {
                    // The colour depends on the allocation flag, the to-plan flag and the row
                    // state. Missing values fall back to false or null.
                    var stateColor = ExecutionInstanceHelper.GetExecutionInstanceStateColor(item?.IsAllocated ?? false, item?.IsToPlan ?? false, item?.ExecutionInstanceRow?.Objstate);
                    if (!stateColor.Equals(UmaColor.FromArgb(255, 255, 255, 255)))
                        color = stateColor;
                    // The row background uses the state colour tinted towards white, a lighter
                    // shade than the raw colour passed to the leading view.
                    sp.SetBackgroundColor(color.Tint(UmaColors.White, 0.9).ToUIColor());
                }
                
                sp.SummaryPanel.DataContext = item;
                sp.SummaryPanel.SummaryDef = SummaryDef;
                // The leading view gets the untinted colour, which is transparent when no state
                // colour applies.
                WorkOrderSummaryView.UpdateLeadingView(sp, item, color, parent.Context);
                WorkOrderSummaryView.UpdateTrailingView(sp, item, parent.Context);

                return sp;
            }
        }

        protected override void OnItemSelected(ExecutionInstanceSummary item)
        {
            _rds = new RecentDataStore(_localProfile.Settings);
            // The history entry is keyed by task and instance sequence, each converted to double.
            if (item.ExecutionInstanceRow != null)
                _rds.SaveExecutionInstanceToHistory((double)item.ExecutionInstanceRow.TaskSeq, (double)item.ExecutionInstanceRow.ExecutionInstanceSeq);
            // The execution-instance row can be null here, so the history call above is skipped in
            // that case.
            var navParam = ExecutionInstancesNavParam.FromWorkTaskKey(new WorkTaskKey(item.ActiveWorkOrder.WoNo, item.MobileWorkOrder.MobileWorkOrderSeq, item.JtTask.TaskSeq, item.ExecutionInstanceRow?.ExecutionInstanceSeq));
            _navigationService.NavigateTo<ExecutionInstanceTabs, ExecutionInstancesNavParam>(navParam);
        }

        void OnSortSelected(SelectableItem<SortingType> result)
        {
            if (result != null)
            {
                // Picking the active type again only flips the direction. For example, an
                // ascending list re-sorted by the same type becomes descending.
                if (ListData.SortType == result)
                    ListData.SortDescending = !ListData.SortDescending;
                else
                {
                    ListData.SortType = result;
                    // A new type starts ascending, except START_DATE_REVERT, which starts
                    // descending.
                    ListData.SortDescending = ListData.SortType.Value == SortingType.START_DATE_REVERT;

                }                
                UpdateSortButtonImage();
            }
        }

        private void UpdateSortButtonImage()
        {
            // Unlike the dialog icon, this drawable is not mutated and is tinted white for the
            // toolbar.
            var dr = VectorDrawableCompat.Create(Resources, ListData.SortDescending ? Resource.Drawable.ic_sorting_descending : Resource.Drawable.ic_sorting_ascending, Theme);
            DrawableCompat.SetTint(dr, Color.White.ToArgb());
            // The null-conditional call skips the icon update when the toolbar has no item with
            // this Id.
            ListToolbar.Menu.FindItem(_sortButton.Id)?.SetIcon(dr);
        }

        /// <summary>
        /// A full-screen-like picker that reports the tapped option through OnDismissed, or null on
        /// cancel.
        /// </summary>
        public class SortingSelectorDialog : UmaResultDialog<SelectableItem<SortingType>>
        {
            private Android.Support.V7.Widget.Toolbar _toolbar;
            public IEnumerable<SelectableItem<SortingType>> SelectableItems { get; set; } = new List<SelectableItem<SortingType>>();
            public string Title { get; set; } = Strings.Sort;
            public SelectableItem<SortingType> SelectedItem { get; set; }
            public Drawable SelectedIcon { get; set; }
            public ListView ListView { get; private set; }


            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                this.SetupDialog(Dialog);

                var view = inflater.Inflate(Resource.Layout.SortSelectorDialog, container, false);

                // The list view Id comes from the WelriVio UI library's resources, and the toolbar
                // Id from this app's resources.
                ListView = view.FindViewById<ListView>(WelriVio.UI.Resource.Id.List);
                _toolbar = view.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.ListToolbar);
                _toolbar.Title = Title;

                // The adapter receives the options, the current choice and the icon that marks
                // that choice.
                ListView.Adapter = new SortingSelectorListAdapter
                {
                    Items = SelectableItems,
                    SelectedItem = SelectedItem,
                    SelectedIcon = SelectedIcon
                };
                ListView.ItemClick += ListView_ItemClick;
                
                var screenSize = new Rect();
                Activity.Window.DecorView.GetWindowVisibleDisplayFrame(screenSize); 
                // Sets a minimum size of 90% of the visible window in each direction, e.g. a
                // 1080-pixel-wide frame gives 972 pixels.
                view.SetMinimumWidth((int)(screenSize.Width() * 0.9f));
                view.SetMinimumHeight((int)(screenSize.Height() * 0.9f));

                return view;
            }

            public override void OnStart()
            {
                base.OnStart();
                // Removing before adding keeps one subscription even though OnCreateView already
                // attached the handler.
                ListView.ItemClick -= ListView_ItemClick;
                ListView.ItemClick += ListView_ItemClick;
            }

            public override void OnStop()
            {
                base.OnStop();
                // Unsubscribed in OnStop because the handler is attached again every time
                // OnStart runs.
                ListView.ItemClick -= ListView_ItemClick;
            }

            private void ListView_ItemClick(object sender, ItemClickEventArgs e)
            {
                // Dismisses first, then reports the option at the tapped position from the same
                // sequence the adapter shows.
                this.Dismiss();
                OnDismissed(SelectableItems.ElementAt(e.Position));
            }

            public override void OnCancel(IDialogInterface dialog)
            {
                base.OnCancel(dialog);
                // A null result tells OnSortSelected to leave the sorting unchanged.
                OnDismissed(null);
            }
        }

        public class SortingSelectorListAdapter : BaseAdapter<SelectableItem<SortingType>>
        {
            public IEnumerable<SelectableItem<SortingType>> Items { get; set; } = new List<SelectableItem<SortingType>>();
            public SelectableItem<SortingType> SelectedItem { get; set; }
            public Drawable SelectedIcon { get; set; }
            /// <summary>
            /// Count and the indexer enumerate Items on each call instead of caching it.
            /// </summary>
            public override int Count => Items.Count();
            public override SelectableItem<SortingType> this[int position] => Items.ElementAt(position);
            /// <summary>
            /// Every row reports the same Id, 0.
            /// </summary>
            public override long GetItemId(int position) => 0;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Reuses a recycled TextView when one is passed in. Otherwise it builds a styled
                // one with icon padding.
                var result = convertView as TextView ?? new TextView(new Android.Views.ContextThemeWrapper(parent.Context, Resource.Style.w3_stroke_normal_78_20_white_ellipsize), null, Resource.Attribute.drawablePaddingWithIcon);

                var labeledItem = this[position];
                result.Text = labeledItem.Label;
                // Only the row equal to SelectedItem shows the icon, at its end. Recycled rows
                // have the icon cleared.
                result.SetCompoundDrawablesWithIntrinsicBounds(null, null, labeledItem == SelectedItem ? SelectedIcon : null, null);

                return result;
            }
        }
    }
}
