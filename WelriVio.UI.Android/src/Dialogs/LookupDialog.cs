/*
 * Shows a searchable lookup list in an Android dialog and reports the chosen LookupItem through
 * OnDismissed, or null on cancel. OnCreate builds LookupListData and the adapter first,
 * OnCreateView then adds the toolbar, search view and optional barcode item, and OnResume/OnPause
 * attach and detach the data events and the adapter. Row touches go through OnTouch into a
 * GestureDetector, whose scroll and fling callbacks shift and fade the row, then AnimateSwipe
 * snaps it back, reveals action buttons or runs a single action. Long presses open a context menu
 * of the same per-item actions. LookupListAdapter draws summary rows as LookupItemView and the
 * none, unknown and add-new rows as styled TextViews, and decides which actions each item offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Lists;
using WelriVio.UI.Lookups;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Java.Lang;
using ActionMenuItem = WelriVio.UI.Controls.ActionMenuItem;
using Exception = System.Exception;
using Math = Java.Lang.Math;
using MenuItem = WelriVio.UI.Controls.MenuItem;
using Object = System.Object;
using Resources = WelriVio.UI.Properties.Resources;
using SearchView = Android.Widget.SearchView;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace WelriVio.UI.Dialogs
{
	public class LookupDialog : SummaryListDialog<LookupListData, LookupItem>, View.IOnTouchListener,
		GestureDetector.IOnGestureListener, IMenuItemOnMenuItemClickListener
	{
		/// <summary>
		/// Values travel as ints: they become context menu item ids and are read back from view
		/// tags and item ids, so changing the order changes that mapping.
		/// </summary>
		public enum LookupItemAction
		{
			Favorite,
			Unfavorite,
			Forget
		}

		/// <summary>
		/// Upper bound in milliseconds for the swipe animation; OnSwipeLeft scales it by the part
		/// of the width still to cover.
		/// </summary>
		readonly static int swipe_duration = 200;
		/// <summary>
		/// With zero, any horizontal fling distance passes; the velocity threshold is the real
		/// filter.
		/// </summary>
		readonly static int swipe_threshold = 0;
		readonly static int swipe_velocity_threshold = 100;
		/// <summary>
		/// Starts at -1 meaning not yet read; OnTouch loads the scaled touch slop on the first
		/// touch.
		/// </summary>
		private int _mSwipeSlope = -1;

		private LookupListData _lookupListData;
		private IMenuItem _searchMenuItem;

		/// <summary>
		/// Set while a barcode scan is pending, so the next OnResume clears the flag instead of
		/// expanding the search view.
		/// </summary>
		private bool _barcodeScanningSelected;
		private Toolbar _toolbar;
		private LookupListAdapter _adapter;
		private SearchView _searchView;
		private ActionMenuItem _barcodeMenuItem;

		public ISummaryDefController SummaryDefController { get; set; }
		public LookupRequest Request { get; set; }

		/// <summary>
		/// Before OnCreateView the toolbar is null, so the getter returns null and the setter is
		/// ignored; OnCreateView therefore sets the title again.
		/// </summary>
		public string Title
		{
			get { return _toolbar?.Title; }
			set
			{
				if (_toolbar != null)
				{
					_toolbar.Title = value;
				}
			}
		}

		protected ProgressBar ProgressBar { get; private set; }

		// Swipe views stuffs
		GestureDetector _gestureDetector;
		/// <summary>
		/// X of the down event, the origin for the row's translation while dragging.
		/// </summary>
		float _mDownX;
		/// <summary>
		/// Becomes true once a scroll step exceeds the touch slop; OnFling clears it, so OnTouch's
		/// release handling only snaps back drags that ended without a fling.
		/// </summary>
		bool _mSwiping;
		/// <summary>
		/// List position of the last touched row, used later by taps, the context menu and its item
		/// clicks.
		/// </summary>
		int _position;
		View _swipeView;
		/// <summary>
		/// Last X seen during a horizontal scroll; OnFling measures the swipe from here, not from
		/// the fling's end event.
		/// </summary>
		float _swipeUp;

		/// <summary>
		/// Request must already be set, since it is dereferenced here without a check.
		/// </summary>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Required so that on orientation changes we can still access ListData
			RetainInstance = true;

			if (SummaryDefController == null)
			{
				throw new InvalidOperationException(
					$"{nameof(SummaryDefController)} but be set before opening a lookup dialog");
			}

			_gestureDetector = new GestureDetector(this);
			_lookupListData = new LookupListData(SummaryDefController);
			IsDesignAllowed = SummaryDefController.IsDesignerAllowed;

			_adapter = new LookupListAdapter(_lookupListData, this);
			Title = Request.Title ?? Properties.Resources.Select;

			var name = GetLayoutName();
			// The variant is updated for this request type and layout name before the def is read;
			// OnDesignClicked opens the designer for the same pair.
			SummaryDefController.UpdateSummaryDefVariant(Request.Type, name);
			var def = SummaryDefController.GetSummaryDef(Request.Type, name);
			_adapter.SummaryDef = def;

			_lookupListData.LoadRequest(Request);

			Adapter = _adapter;
		}

		/// <summary>
		/// Attached only between OnResume and OnPause, after OnCreateView has assigned ProgressBar.
		/// </summary>
		private void LookupListData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ListData.IsUpdating))
			{
				ProgressBar.Visibility = ListData.IsUpdating ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// Keeps at most one checked row, mirroring SelectedItem; a null selection leaves nothing
		/// checked.
		/// </summary>
		private void LookupListData_SelectedItemChanged(object sender, EventArgs e)
		{
			_adapter.CheckedItems.Clear();
			if (_lookupListData.SelectedItem != null)
			{
				_adapter.CheckedItems.Add(_lookupListData.SelectedItem);
			}
		}

		/// <summary>
		/// OnPause already removes this handler; removing a handler that is not attached has no
		/// effect.
		/// </summary>
		public override void OnDestroy()
		{
			if (_lookupListData != null)
			{
				_lookupListData.PropertyChanged -= LookupListData_PropertyChanged;
			}
			base.OnDestroy();
		}

		protected override int GetInflaterResource()
		{
			return Resource.Layout.LookupDialog;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			this.SetupDialog(Dialog, DialogStyle.NoTitle);

			var view = base.OnCreateView(inflater, container, savedInstanceState);
			_toolbar = view.FindViewById<Toolbar>(Resource.Id.Toolbar);

			ProgressBar = (ProgressBar)view.FindViewById(Resource.Id.progressbar_loading);
			// The event only reports changes, so a load already running when the view is built has
			// to be shown here.
			if (_lookupListData.IsUpdating)
			{
				ProgressBar.Visibility = ViewStates.Visible;
			}
			ProgressBar.SetBackgroundDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.progressbarstyle));
			Title = Request.Title ?? Properties.Resources.Select;

			// The search item's action view is a SearchView whose every text change is copied into
			// SearchText.
			_searchMenuItem = _toolbar.Menu.Add(new ActionMenuItem("Search")
			{
				ShowAsAction = ShowAsAction.Always,
				Icon = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.abc_ic_search_api_material),
			});

			_toolbar.MenuItemClick += Toolbar_OnMenuItemClick;


			_searchView = new SearchView(_toolbar.Context);
			_searchView.QueryTextChange += (sender, args) => { SearchText = args.NewText; };

			_searchMenuItem.SetActionView(_searchView);
			_searchView.SetImeOptions(ImeAction.Search);

			// Without a barcode service _barcodeMenuItem stays null, so the null-conditional id
			// check in Toolbar_OnMenuItemClick never matches.
			if (PlatformServices.BarcodeService != null)
			{
				_barcodeMenuItem = new ActionMenuItem("Scan Barcode")
				{
					Icon = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_barcode),
					ShowAsAction = ShowAsAction.Always,
					TintColor = Resource.Color.WeltadorWhite,
					ShouldTint = true,
					OnSelected = BarcodeButton_OnSelected
				};
				_toolbar.Menu.Add(_barcodeMenuItem);
			}

			// The context menu is only wired when quick item settings exist, matching the gesture
			// handlers, which also bail out without them.
			if (_lookupListData.Request.QuickItemSettings != null)
			{
				RegisterForContextMenu(ListView);
				
				ListView.SetOnCreateContextMenuListener(this);
			}

			return view;
		}



		/// <summary>
		/// Only the barcode item is dispatched here; clicks on any other toolbar item do nothing.
		/// </summary>
		private void Toolbar_OnMenuItemClick(object o, Toolbar.MenuItemClickEventArgs menuItemClickEventArgs)
		{
			var item = menuItemClickEventArgs.Item;

			if (item.ItemId == _barcodeMenuItem?.Id)
			{
				_barcodeMenuItem.OnSelected.Invoke(_barcodeMenuItem, item);
			}
		}

		/// <summary>
		/// The flag is raised before awaiting the scan; a non-empty result is submitted as the
		/// search query, and an empty or null result just lowers the flag.
		/// </summary>
		private async void BarcodeButton_OnSelected(MenuItem menuItem, IMenuItem platformMenuItem)
		{
			_barcodeScanningSelected = true;
			var text = await PlatformServices.BarcodeService.ScanTextAsync();
			if (!string.IsNullOrEmpty(text))
			{
				SetSearchViewQuery(text, true);
			}
			else
			{
				_barcodeScanningSelected = false;
			}
		}

		/// <summary>
		/// Falls back to "Lookup" when the request is null or has no layout name.
		/// </summary>
		private string GetLayoutName()
		{
			if (string.IsNullOrEmpty(Request?.LayoutName))
			{
				return "Lookup";
			}
			return Request.LayoutName;
		}

		/// <summary>
		/// Reports a null result with Cancelled set before the base class handles the cancel.
		/// </summary>
		public override void OnCancel(IDialogInterface dialog)
		{
			Cancelled = true;
			OnDismissed(null);
			base.OnCancel(dialog);
		}

		public void SetSearchViewQuery(string query, bool submit = true)
		{
			// Expanding the search view first keeps the query visible.
			_searchView.Iconified = false;
			_searchView.SetQuery(query, submit);
		}

		/// <summary>
		/// Adapter is reassigned because OnPause clears it; ListData is set to the same instance
		/// created in OnCreate.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			_lookupListData.SelectedItemChanged += LookupListData_SelectedItemChanged;
			_lookupListData.PropertyChanged += LookupListData_PropertyChanged;
			ListData = _lookupListData;
			Adapter = _adapter;
			// Existing search text keeps the search view expanded, except on the one resume after
			// a barcode scan, which only clears the flag.
			if (!string.IsNullOrEmpty(SearchText) && !_barcodeScanningSelected)
			{
				_searchView?.SetIconifiedByDefault(false);
			}
			else if(_barcodeScanningSelected)
			{
				_barcodeScanningSelected = false;
			}
		}

		public override void OnPause()
		{
			_lookupListData.SelectedItemChanged -= LookupListData_SelectedItemChanged;
			_lookupListData.PropertyChanged -= LookupListData_PropertyChanged;
			Adapter = null;
			base.OnPause();
		}

		/// <summary>
		/// Every selection, the search row included, is added to RecentlyUsedItems before the
		/// result is handled. If the add-new prompt returns empty text, no result is reported but
		/// the dialog is still dismissed.
		/// </summary>
		protected override async void OnItemSelected(LookupItem item)
		{
			_lookupListData.SelectedItem = item;
			_lookupListData.RecentlyUsedItems.Add(_lookupListData.SelectedItem);
			if (_lookupListData.Request.QuickItemSettings != null &&
				_lookupListData.Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.RecentlyUsed))
			{
				_lookupListData.UpdateQuickSelectItems();
			}

			if (item == _lookupListData.SearchItem)
			{
				await AddUnknownItem();
			}
			else
			{
				SetLookupResult(item);
			}
			Dismiss();
		}

		void SetLookupResult(LookupItem item)
		{
			OnDismissed(item);
		}

		/// <summary>
		/// The prompt is prefilled with the current search text; a non-empty answer replaces the
		/// search item's text and that item becomes the result.
		/// </summary>
		async Task AddUnknownItem()
		{
			var text = await Dialogs.GetTextInputAsync(Activity, Properties.Resources.AddNew, null, _lookupListData.SearchItem.Text);
			if (!string.IsNullOrEmpty(text))
			{
				_lookupListData.SearchItem.Text = text;

				SetLookupResult(_lookupListData.SearchItem);
			}
		}

		/// <summary>
		/// The button stays disabled until the designer call completes, so repeated taps cannot
		/// start it again meanwhile.
		/// </summary>
		protected override async void OnDesignClicked()
		{
			DesignButton.Enabled = false;
			await SummaryDefController.OpenSummaryDefDesigner(Request.Type, GetLayoutName());
			DesignButton.Enabled = true;
		}



		/// <summary>
		/// Expects the tag to hold an integer matching a LookupItemAction value.
		/// </summary>
		private LookupItemAction GetLookupItemActionFromTag(Java.Lang.Object tag)
		{
			return (LookupItemAction)(int)tag;
		}

		/// <summary>
		/// A touch on a Button while the tracked row is a SummaryPanelContainer snaps that row back
		/// and is not consumed; FrameLayout views are ignored; other rows are tracked and fed to
		/// the gesture detector.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			if(v is Button && _swipeView is SummaryPanelContainer)
			{
				CancelWithSwipeRight();
				return false;
			}
			else
			{
				_swipeView = v;
			}
			if (_swipeView is FrameLayout)
			{
				return false;
			}

			_position = ListView.GetPositionForView(v);

			if (_mSwipeSlope < 0)
			{
				_mSwipeSlope = ViewConfiguration.Get(Context).ScaledTouchSlop;
			}

			_gestureDetector.OnTouchEvent(e);
			// A drag that ends without a fling leaves the row shifted, so it snaps back here.
			if ((e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel) && _mSwiping)
			{
				_mSwiping = false;
				CancelWithSwipeRight();
			}
			return true;
		}

		/// <summary>
		/// Only the X is kept; later scroll deltas are measured against it.
		/// </summary>
		public bool OnDown(MotionEvent e)
		{
			_mDownX = e.GetX();
			return true;
		}

		/// <summary>
		/// Only horizontal-dominant flings act. Example: down at 300, last scroll X 120 gives
		/// deltaX -180; at velocity -800 that passes both thresholds and OnSwipeLeft runs, while a
		/// rightward result snaps the row back.
		/// </summary>
		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			var deltaY = e2.GetY() - e1.GetY();
			var deltaX = _swipeUp - e1.GetX();

			if (Math.Abs(deltaX) > Math.Abs(deltaY))
			{
				if(_lookupListData.Request.QuickItemSettings == null)
				{
					return false;
				}
				if (Math.Abs(deltaX) > swipe_threshold && Math.Abs(velocityX) > swipe_velocity_threshold)
				{
					if (deltaX > 0)
					{
						CancelWithSwipeRight();

					}
					else
					{
						OnSwipeLeft(e1);
					}

				}
				else
				{
					CancelWithSwipeRight();
				}
			}

			_mSwiping = false;
			return true;
		}

		/// <summary>
		/// Relies on _position from the preceding OnTouch to pick the row for OnCreateContextMenu.
		/// </summary>
		public void OnLongPress(MotionEvent e)
		{
			Activity.OpenContextMenu(ListView);

		}

		/// <summary>
		/// Horizontal-dominant scrolls stop the list from intercepting and drag the row. Example:
		/// width 600, down 300, e2 X 250, current translation -20 gives x 230 and translation -70;
		/// a 30 px step sets alpha 1 - 30/600 = 0.95. Only the rightward offset is capped at the
		/// width.
		/// </summary>
		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			var Yscroll = e2.GetY() - e1.GetY();

			if (Math.Abs(e2.GetX() - e1.GetX()) > Math.Abs(Yscroll))
			{
				if (_lookupListData.Request.QuickItemSettings == null)
				{
					return false;
				}

				_swipeUp = e2.GetX();
				ListView.RequestDisallowInterceptTouchEvent(true);

				var x = e2.GetX() + _swipeView.TranslationX;
				var deltaXAbs = Math.Abs(distanceX);

				if (!_mSwiping && deltaXAbs > _mSwipeSlope)
				{
					_mSwiping = true;
				}

				if (_mSwiping)
				{
					_swipeView.TranslationX = (x - _mDownX > _swipeView.Width) ? _swipeView.Width : x - _mDownX;
					_swipeView.Alpha = 1 - deltaXAbs / (float)_swipeView.Width;
				}
			}
			return true;
		}

		public void OnShowPress(MotionEvent e)
		{

		}

		/// <summary>
		/// Selects the row recorded by OnTouch; returning false leaves the tap unconsumed.
		/// </summary>
		public bool OnSingleTapUp(MotionEvent e)
		{
			OnItemSelected(Items[_position]);
			return false;
		}

		/// <summary>
		/// Returns the row to zero offset and full opacity with zero duration and no action; the
		/// end action still re-enables the list.
		/// </summary>
		void CancelWithSwipeRight()
		{
			AnimateSwipe(0, 1, false, 0);
		}

		/// <summary>
		/// newHeight holds the fraction of the width covered. Example: width 600, dX -400 exceeds
		/// 300, so the row slides to -600 and fades out over (1 - 0.667) x 200 ≈ 66 ms as a full
		/// swipe. With dX -120 and two actions of button width 80, it stops at -160 over 160 ms to
		/// reveal the buttons.
		/// </summary>
		void OnSwipeLeft(MotionEvent e1)
		{
			var dX = (e1.GetX() + _swipeView.TranslationX) - _mDownX;
			var dXAbs = Math.Abs(dX);
			float newHeight, endX, endAlpha;
			var fullSwipe = false;

			// The list stays disabled until AnimateSwipe's end action re-enables it.
			ListView.Enabled = false;

			var currentItem = (LookupItem)Items[_position];

			var swipeViewActionsButtonWidth = Activity.Resources.GetInteger(Resource.Integer.swipe_view_actions_button_width);

			if (dXAbs > _swipeView.Width / 2)
			{
				newHeight = (float)dXAbs / _swipeView.Width;
				endX = dX < 0 ? -_swipeView.Width : _swipeView.Width;
				endAlpha = 0;
				fullSwipe = true;
			}
			else
			{
				newHeight = (float)dXAbs / _swipeView.Width;

				var numActionButtons = _adapter.GetActionsForItem(currentItem).Count;

				endX = dX <= 0 ? -(swipeViewActionsButtonWidth * numActionButtons) : 0;
				endAlpha = 1;
			}

			var duration = (long)((1 - newHeight) * swipe_duration);
			AnimateSwipe(endX, endAlpha, fullSwipe, Math.Abs(duration));
		}

		/// <summary>
		/// Math.Abs keeps the duration non-negative; the end action runs the full-swipe action
		/// before re-enabling the list, if it still exists.
		/// </summary>
		private void AnimateSwipe(float endX, float endAlpha, bool fullSwipe, long duration)
		{
			_swipeView.Animate()
			.SetDuration(duration)
			.Alpha(endAlpha)
			.TranslationX(endX)
			.WithEndAction(new Java.Lang.Runnable(() =>
			{
				if (fullSwipe)
				{
					PerformFullSwipeAction(ListView, _swipeView);
				}

				if (ListView != null)
				{
					ListView.Enabled = true;

				}
			}));
		}

		/// <summary>
		/// Acts only when the item has exactly one action: the row is snapped back, the action is
		/// read from the view's tag and quick-select items are refreshed when any quick option is
		/// on.
		/// </summary>
		private void PerformFullSwipeAction(ListView listview, View viewToRemove)
		{
			var position = ListView.GetPositionForView(viewToRemove);
			var currentItem = (LookupItem)Items[position];
			if (_adapter.GetActionsForItem(currentItem).Count == 1)
			{
				CancelWithSwipeRight();
				var itemAction = GetLookupItemActionFromTag(viewToRemove.Tag);
				_adapter.PerformItemAction(itemAction, currentItem);
				if (Request.QuickItemSettings != null && Request.QuickItemSettings.Options != QuickItemOptions.None)
				{
					ListData.UpdateQuickSelectItems();
				}
			}
		}

		/// <summary>
		/// The header uses the display value of the summary def item at row 0, column 0 when
		/// present, otherwise the item's text.
		/// </summary>
		public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, v, menuInfo);

			var currentItem = (LookupItem)Items[_position];

			if (currentItem != null)
			{
				var previousSummaryDef = _lookupListData.GetSummaryDefForItem(currentItem);
				var actions = _adapter.GetActionsForItem(currentItem);

				var summaryDefItem = previousSummaryDef.Items.FirstOrDefault(x => x.Column == 0 && x.Row == 0);
				var title = currentItem.Text;
				if (summaryDefItem != null)
				{
					title = summaryDefItem.GetDisplayValue(currentItem.Item);
				}

				menu.SetHeaderTitle(title);

				// Each action's enum value is its menu item id, and the listener is attached by
				// index, expecting the items at those positions to be the ones added here.
				for (var i = 0; i < actions.Count; i++)
				{

					menu.Add(new MenuItem(LookupItemView.GetTitleForAction(actions[i]), (int)actions[i]));
					menu.GetItem(i).SetOnMenuItemClickListener(this);
				}
			}
		}

		/// <summary>
		/// The id is cast back to LookupItemAction and applied to the row recorded by the last
		/// touch.
		/// </summary>
		public bool OnMenuItemClick(IMenuItem item)
		{
			_adapter.PerformItemAction((LookupItemAction)item.ItemId, Items[_position]);
			if (ListData.Request.QuickItemSettings != null && ListData.Request.QuickItemSettings.Options != QuickItemOptions.None)
			{
				ListData.UpdateQuickSelectItems();
			}
			return true;
		}
	}

	/// <summary>
	/// Supplies rows for the lookup list, its section headers and checked state, and the per-item
	/// actions used by swipes and the context menu.
	/// </summary>
	internal class LookupListAdapter : SummaryListAdapter<LookupItem>
	{
		private readonly LookupListData _listData;
		/// <summary>
		/// Passed to each LookupItemView it creates, so row touches reach the dialog's gesture
		/// handling.
		/// </summary>
		private global::Android.Views.View.IOnTouchListener _mTouchListener;

		public LookupListAdapter(LookupListData listData, View.IOnTouchListener listener)
		{
			_listData = listData;
			_mTouchListener = listener;
		}

		/// <summary>
		/// The none, unknown and search entries are told apart by reference; every other item gets
		/// a summary view.
		/// </summary>
		public bool IsSummaryItem(LookupItem item)
		{
			return item != LookupItem.None &&
				   item != _listData.UnknownItem &&
				   item != _listData.SearchItem;
		}

		/// <summary>
		/// A convertView is reused only when it has the type the item needs; otherwise a new view
		/// is built.
		/// </summary>
		public override View GetItemView(LookupItem item, View convertView, ViewGroup parent, int itemPosition)
		{
			if (IsSummaryItem(item))
			{
				var itemView = convertView as LookupItemView;
				if (itemView == null)
				{
					itemView = new LookupItemView(parent.Context, _mTouchListener);
				}
				itemView.LookupItem = item;
				itemView.Adapter = this;
				itemView.ListData = _listData;
				itemView.SummaryDef = GetSummaryDefForItem(item);
				itemView.ActionsList = GetActionsForItem(item);
				
				return itemView;
			}


			var textView = convertView as TextView;
			if (textView == null)
			{
				textView = new TextView(new ContextThemeWrapper(parent.Context, Resource.Style.Theme_Weltador_Base), null, Resource.Attribute.lookupNonSummaryItemStyle);
			}

			if (item.ItemType == LookupItemType.None)
			{
				textView.Text = Resources.None;
				var colorHintGray = ContextCompat.GetColorStateList(textView.Context, Resource.Color.WeltadorGrayMedium);
				textView.SetTextColor(colorHintGray);
			}
			else if (item.ItemType == LookupItemType.Unknown)
			{
				textView.Text = item.Text;
				var colorText = ContextCompat.GetColorStateList(textView.Context, Resource.Color.WeltadorText);
				textView.SetTextColor(colorText);
			}
			else
			{
				// The search row reads plain AddNew while the search text is empty, otherwise
				// AddNewItem formatted with that text.
				if (string.IsNullOrEmpty(_listData.SearchItem.Text))
				{
					textView.Text = Properties.Resources.AddNew;
				}
				else
				{
					textView.Text = string.Format(Properties.Resources.AddNewItem, _listData.SearchItem.Text);
				}
				var colorAccent = ContextCompat.GetColorStateList(textView.Context, Resource.Color.WeltadorPurple);
				textView.SetTextColor(colorAccent);
			}

			return textView;
		}

		public void PerformItemAction(LookupDialog.LookupItemAction itemAction, LookupItem item)
		{
			switch (itemAction)
			{
			case LookupDialog.LookupItemAction.Favorite:
				_listData.FavoriteItem(item);
				break;
			case LookupDialog.LookupItemAction.Forget:
				_listData.ForgetItem(item);
				break;
			case LookupDialog.LookupItemAction.Unfavorite:
				// A favorite row is unfavorited directly; any other row unfavorites its matching
				// entry in favorites, if one is found.
				if (item.ItemType == LookupItemType.Favorite)
				{
					_listData.UnfavoriteItem(item);
				}
				else if (_listData.IsItemInFavorites(item))
				{
					var matchingItem = _listData.GetMatchingItemFromFavorites(item);
					if (matchingItem != null)
					{
						_listData.UnfavoriteItem(matchingItem);
					}
				}
				break;
			}
		}

		public override bool HasStableIds => true;

		public override object GetItemSection(LookupItem item)
		{
			if (item.ItemType == LookupItemType.RecentlyUsed)
				return Resources.RecentlyUsed;
			if (item.ItemType == LookupItemType.Favorite)
				return Resources.Favorites;
			return base.GetItemSection(item);
		}

		public override int GetListViewSectionHeaderTextColor(LookupItem item)
		{
			if (item.ItemType == LookupItemType.RecentlyUsed || item.ItemType == LookupItemType.Favorite)
			{
				return Resource.Color.WeltadorBlueLight;
			}
			return base.GetListViewSectionHeaderTextColor(item);
		}

		protected override object GetSummaryItemForItem(LookupItem item)
		{
			return item.Item;
		}

		/// <summary>
		/// Recently used and favorite rows count as checked when the request's predicate accepts
		/// them or their summary key equals the selected item's; SelectedItemPredicate is invoked
		/// without a null check, so it must be set.
		/// </summary>
		protected override bool IsChecked(LookupItem item)
		{
			if (item.ItemType == LookupItemType.RecentlyUsed || item.ItemType == LookupItemType.Favorite)
			{
				var currentKey = item.Item as ISummaryKey;
				var selectedItemKey = _listData.SelectedItem?.Item as ISummaryKey;
				var isSelectedByPredicate = _listData.Request.SelectedItemPredicate(item.Item);
				if (isSelectedByPredicate || (currentKey != null && selectedItemKey != null && currentKey.KeyForSummary.Equals(selectedItemKey.KeyForSummary)))
				{
					return true;
				}

				return false;
			}

			return CheckedItems.Contains(item);
		}

		protected override void OnSearchTextChanged()
		{
			// Whitespace-only search text becomes empty, so the search row falls back to plain
			// AddNew.
			var trimmedText = string.IsNullOrWhiteSpace(SearchText) ? string.Empty : SearchText.Trim();
			_listData.SearchItem.Text = trimmedText;
		}



		/// <summary>
		/// Favorite or Unfavorite comes first, then Forget. Example: a recently used, non-favorited
		/// item with both options gives [Favorite, Forget], so a partial swipe reveals two buttons
		/// and a full swipe runs no action.
		/// </summary>
		public List<LookupDialog.LookupItemAction> GetActionsForItem(LookupItem item)
		{
			List<LookupDialog.LookupItemAction> actions = new List<LookupDialog.LookupItemAction>();
			var isItemFavorited = _listData.IsItemInFavorites(item);

			if (_listData.Request.QuickItemSettings != null && _listData.Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.Favorites))
			{
				if (item.ItemType == LookupItemType.Favorite || isItemFavorited)
				{
					actions.Add(LookupDialog.LookupItemAction.Unfavorite);
				}
				else
				{
					actions.Add(LookupDialog.LookupItemAction.Favorite);
				}
			}

			if (_listData.Request.QuickItemSettings != null && _listData.Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.RecentlyUsed) && item.ItemType == LookupItemType.RecentlyUsed)
			{
				actions.Add(LookupDialog.LookupItemAction.Forget);
			}

			return actions;
		}
	}
}
