/*
 * Builds one row of the lookup list as two stacked layers. The action buttons sit at the back,
 * aligned to the end, and the item's summary lies on top with an opaque white background. The
 * caller's touch listener is set on the summary layer. The buttons report taps to the adapter
 * together with the row's current item.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.UI.Lists;
using WelriVio.UI.Lookups;
using WelriVio.UI.Summaries;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// A row of the lookup dialog: the item's summary, over the buttons of its actions that a swipe
    /// uncovers.
    /// </summary>
    internal class LookupItemView : FrameLayout
    {
        /// <summary>
        /// Added first, so the summary panel added after it is drawn over it.
        /// </summary>
        private readonly LinearLayout _actionButtons;
        private readonly SummaryPanel _summaryPanel;
        private LookupItem _lookupItem;
        private List<LookupDialog.LookupItemAction> _actionsList;

        public LookupItemView(Context context, IOnTouchListener touchListener) : base(context)
        {
            _actionButtons = new LinearLayout(context) { Orientation = Android.Widget.Orientation.Horizontal };
            // The buttons' layout wraps their width and fills the row's height, pinned to the end
            // edge.
            AddView(_actionButtons, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.End));
            _summaryPanel = new SummaryPanel(context);
            // The white background hides the buttons until the summary is moved aside.
            _summaryPanel.SetBackgroundColor(Color.White);
            _summaryPanel.SetOnTouchListener(touchListener);
            AddView(_summaryPanel, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
        }

        public LookupListAdapter Adapter { get; set; }

        public LookupListData ListData { get; set; }

        public LookupItem LookupItem
        {
            get => _lookupItem;
            set
            {
                _lookupItem = value;
                // The summary shows the lookup item's Item, not the lookup item itself.
                _summaryPanel.DataContext = value?.Item;
            }
        }

        public SummaryDef SummaryDef
        {
            get => _summaryPanel.SummaryDef;
            set => _summaryPanel.SummaryDef = value;
        }

        /// <summary>
        /// The actions offered for the item; with one action the swiped row carries it in its tag.
        /// </summary>
        public List<LookupDialog.LookupItemAction> ActionsList
        {
            get => _actionsList;
            set
            {
                _actionsList = value;
                _actionButtons.RemoveAllViews();
                // A list with exactly one action puts that action's integer value in the tag, for
                // example a list holding only Forget. A null list or several actions clear the
                // tag.
                _summaryPanel.Tag = value?.Count == 1 ? (Java.Lang.Object)(int)value[0] : null;
                if (value == null)
                    return;
                // Every button gets the same width, read from an integer resource.
                var width = Context.Resources.GetInteger(Resource.Integer.swipe_view_actions_button_width);
                foreach (var action in value)
                {
                    var button = new Button(Context) { Text = GetTitleForAction(action), Gravity = GravityFlags.Center };
                    button.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, action == LookupDialog.LookupItemAction.Favorite ? Resource.Color.WeltadorBlueLight : Resource.Color.WeltadorGrayDark)));
                    // LookupItem is read at click time, so a row reused for another item acts on
                    // the new item.
                    button.Click += (sender, args) => Adapter?.PerformItemAction(action, LookupItem);
                    _actionButtons.AddView(button, new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.MatchParent));
                }
            }
        }

        public static string GetTitleForAction(LookupDialog.LookupItemAction action)
        {
            switch (action)
            {
                case LookupDialog.LookupItemAction.Favorite:
                    return Localization.Strings.Favorite;
                case LookupDialog.LookupItemAction.Unfavorite:
                    return Localization.Strings.Unfavorite;
                case LookupDialog.LookupItemAction.Forget:
                    return Localization.Strings.Forget;
                default:
                    // An action not listed here gives a button with no text.
                    return null;
            }
        }
    }
}
