using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Core.Widget;
using WelriVio.Utility;
using WelriVio.UI.Helpers;
using Color = Android.Graphics.Color;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A HeaderButtonPanel displays both a title and a selection of buttons representing actions.
    ///
    /// It provides an abstract class which contains additional implementation work that needs to
    /// be completed by the client code to use it.
    /// </summary>
    /// <typeparam name="T">The type of the actions shown in the panel.</typeparam>
    public abstract class HeaderButtonPanel<T> : LinearLayout where T: struct
    {
        // This privately stored field handles where to store the internal variable for priority actions (the ones that will
        // always be displayed in the panel as opposed to being possibly hidden)
        private Collection<T> _priorityActions;

        // This privately stored field handles where to store the internal variable for the contained actions (optional)
        private IEnumerable<T> _actions;

        // This privately stored field handles where to store the internal variable for the background color of the view as a whole.
        private UmaColor _backgroundUmaColor;

        // This stores a reference to the row containing the action buttons
        private LinearLayout _buttonRow;

        // This privately stored field handles where to store the internal variable for the title contained in the panel as a whole.
        private string _title;

        /// <summary>
        /// Stores a reference to the title textview - needed to handle where the header has been
        /// hijacked to put something different here
        /// </summary>
        private TextView _titleTextView;

        // This stores a reference to a PopupWindow to display hidden actions to the user
        private PopupWindow _hiddenActionsPopup;

        // This stores a reference to a button for displaying hidden actions to the user
        private AppCompatImageButton _hiddenActionsButton;
        
        // This local stores the amount of padding to add to the width of the panel
        private int _paddingWidthSize;

        // This local stores the amount of padding to add to the height of the panel
        private int _paddingHeightSize;

        // FIX FOR UMA-14138 - Controls the interpretion of the OnMeasure functionality of the toolbar.
        private bool _preventUpdate = false;

        // This stores the width needed by the widest hidden action button in the popup
        private int _maxButtonWidth;

        protected abstract System.Threading.Tasks.Task GetPanelDetails();

        /// <summary>
        /// Returns whether the buttons that have been selected should be changed or not.
        /// NavigationCompleted: the action ran, the buttons are rebuilt from Actions (as ChangeButtons);
        /// NavigationCancelled: nothing changed, the buttons are re-enabled as they are (as DontChangeButtons).
        /// </summary>
        public enum ButtonSelectedResult { ChangeButtons, DontChangeButtons, NavigationCompleted, NavigationCancelled }

        /// <summary>
        /// Result decides whether buttons are re-enabled as they are or rebuilt through
        /// UpdateActionItems.
        /// </summary>
        protected abstract Task<ButtonSelectedResult> OnButtonSelected(T selectedTransition);

        /// <summary>
        /// This override can be used to change how a button gets displayed in the panel.
        /// </summary>
        /// <param name="button"></param>
        protected virtual void ButtonColorizer(AppCompatButton button, T action)
        {
            button.Background = _buttonHandling.GenerateBackgroundForButton(UmaColors.Gray, _buttonHandling.GetCornersForRounding());
            button.SetTextColor(UmaColors.Gray.ToForegroundColor().ToUIColor());
        }

        /// <summary>
        /// This override is used to generate text for the button based on the action objet
        /// passed through. Defaults to the action's ToString but can be overridden to desired behaviour.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        protected virtual string ActionStringGenerator(T action)
        {
            return action.ToString();
        }

        /// <summary>
        /// This private field stores a collection of Actions that should always be displayed as part of the Panel
        /// view
        /// </summary>
        public Collection<T> PriorityActions
        {
            get => _priorityActions;
            set
            {
                // Reference comparison only: changing the contents of the same collection does not
                // trigger a rearrange.
                if (_priorityActions != value)
                {
                    _priorityActions = value;
                    ArrangeSubviews();
                }
            }
        }

        /// <summary>
        /// Sets the maximum number of items that are permitted to fit in each row, or null to permit infinite rows
        /// </summary>
        public int? MaxItemsPerRow
        {
            get => _maxItemsPerRow;
            set
            {
                // Null removes the per-row limit; the initial value is 2.
                if (_maxItemsPerRow != value)
                {
                    _maxItemsPerRow = value;
                    ArrangeSubviews();
                }
            }
        }
        // By default, the maximum number of items that are permitted to fit will be 2 - this is based on the look & feel decision for mobile

        /// <summary>
        /// When set, this property defines the entirety of the contents of the action panel. Should leave all properties unchanged for predictable behaviour.
        /// </summary>
        public IEnumerable<T> Actions
        {
            get => _actions;
            set
            {
                // Reference comparison; reassigning the same enumerable does nothing, and a lazy
                // enumerable is enumerated again on every measure.
                if (_actions != value)
                {
                    _actions = value;
                    ArrangeSubviews();
                }
            }
        }

        /// <summary>
        /// This property determines what the background color of the view will be
        /// </summary>
        public UmaColor BackgroundUmaColor
        {
            get => _backgroundUmaColor;
            set
            {
                _backgroundUmaColor = value;
                ArrangeSubviews();
            }
        }

        /// <summary>
        /// The property determines what title will be displayed in the title header segment of the header panel
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                // Child 0 is treated as the title whenever a title string or title view was ever
                // set, so setting both replaces rather than stacks.
                if (_title != null || _titleTextView != null)
                    RemoveViewAt(0);
                _title = value;
                // The title is inserted at index 0, above the button row added in the constructor.
                AddView(CreateTitleHeader(), 0);
            }
        }

        /// <summary>
        /// The property determines what TextView contains the title for the header bar. Should be set before any <see cref="Title"/> property, since it will override it.
        /// </summary>
        public TextView TitleTextView
        {
            get => _titleTextView;
            set
            {
                // Shares slot 0 with Title; whichever is set last wins.
                if (_title != null || _titleTextView != null)
                    RemoveViewAt(0);
                _titleTextView = value;
                AddView(_titleTextView, 0);
            }
        }

        public event EventHandler<ButtonPressProcessingEventArgs> ButtonPressProcessing;

        public class ButtonPressProcessingEventArgs : EventArgs
        {
            public bool Processing { get; set; }

            public ButtonPressProcessingEventArgs(bool processing)
            {
                Processing = processing;
            }
        }

        private int? _maxItemsPerRow = 2;
        private PanelViewButtonHandling _buttonHandling = new PanelViewButtonHandling();

        /// <summary>
        /// A dictionary that allows us to map from UI button to the underlying Action being represented on it.
        /// </summary>
        private Dictionary<AppCompatButton, T> _dicActionLookup = new Dictionary<AppCompatButton, T>();

        /// <summary>
        /// A list that maintains a separate list of hidee actions
        /// </summary>
        private List<T> _hiddenActions = new List<T>();

        /// <summary>
        /// A field to determine whether the device is a lollipop device or not (min version is 16)
        /// </summary>
        private bool _preLollipop = true;

        /// <summary>
        /// constructor called by the system to instantiate the layout
        /// </summary>
        public HeaderButtonPanel(Context context) : base(context)
        {
            // Vertical stack: optional title at index 0, button row below.
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            Orientation = Android.Widget.Orientation.Vertical;
            // Margins around each button, 5 dp horizontally and 7 dp vertically, converted to
            // pixels for this device.
            _paddingWidthSize = (int) 5.ConvertDpToPixel(context);
            _paddingHeightSize = (int) 7.ConvertDpToPixel(context);

            _buttonRow = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 1f),
                Orientation = Android.Widget.Orientation.Horizontal
            };
            _buttonRow.SetGravity(GravityFlags.End);
            AddView(_buttonRow);
        }

        /// <summary>
        /// Clears the button row and recreates the button that shows the hidden actions.
        /// </summary>
        public void ArrangeSubviews()
        {
            // Skipped while an action is running so a rearrange cannot swap the buttons
            // mid-action.
            if (_preventUpdate)
            {
                return;
            }
            // The button row uses the background color darkened by 20% toward black.
            _buttonRow?.SetBackgroundColor(BackgroundUmaColor.Tint(UmaColors.Black, 0.2).ToUIColor());   // For UMA-14018 - ButtonViewBottomShadow

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                _preLollipop = false;

            _buttonRow?.RemoveAllViews();

            // A new overflow button is created each time; the old instance, its click handler and
            // any popup anchor are dropped.
            _hiddenActionsButton = new AppCompatImageButton(Context);
            _hiddenActionsButton.Click += (sender, args) => HiddenActionButtonSelected();
        }

        /// <summary>
        /// Generates a uielement that can contain a caption to add to the layout if a caption has been requested
        /// to be added with a call to Caption.set, which in turn calls this private API.
        /// </summary>
        /// <returns></returns>
        private TextView CreateTitleHeader()
        {
            TextView captionView = new TextView(Context)
            {
                Text = Title,
                Clickable = false,
                Gravity = GravityFlags.CenterHorizontal,
                TextSize = 16
            };
            captionView.SetPadding(0, 10, 0, 10);
            captionView.SetBackgroundColor(BackgroundUmaColor.ToUIColor());
            captionView.SetTextColor(BackgroundUmaColor.ToForegroundColor().ToUIColor());
            captionView.SetTypeface(null, TypefaceStyle.Bold);
            return captionView;
        }

        /// <summary>
        /// A private API to handle a button being selected
        /// </summary>
        private void ActionButton_Click(object sender, EventArgs e)
        {
            // Only buttons registered in the lookup by UpdateActionItems trigger an action.
            var button = sender as AppCompatButton;
            if (button != null && _dicActionLookup.ContainsKey(button))
            {
                ButtonSelected(button, _dicActionLookup[button]);
            }
        }

        /// <summary>
        /// A private API to handle a button being selected
        /// </summary>
        private async void ButtonSelected(AppCompatButton buttonPressed, T action)
        {
            // Also reached from the popup adapter, so popup actions disable the row buttons the
            // same way.
            if (buttonPressed != null)
            {
                // Let our client know that we are about to start processing what happens when they've pressed a button (via the property BlockButtonInputOnInvoke
                ButtonPressProcessing?.Invoke(this, new ButtonPressProcessingEventArgs(true));

                // The idea here is that when you select a button, we want to disable all other buttons whilst we perform the write
                // action
                for (int buttonPosition = 0; buttonPosition < _buttonRow.ChildCount; buttonPosition++)
                {
                    AppCompatButton childWeAreProcessing = _buttonRow.GetChildAt(buttonPosition) as AppCompatButton;
                    if (childWeAreProcessing != null)
                    {
                        childWeAreProcessing.Enabled = false; // This will get re-enabled once we're updated the action items
                    }
                }

                // This block prevents subsequent calls (for the Virtual Device panels only) from happening until the first has been completed,
                // preventing subtle bugs from otherwise arising.
                _preventUpdate = true;
                // Updates are blocked only while awaiting OnButtonSelected; if it throws,
                // _preventUpdate stays true and the end event is never raised.
                ButtonSelectedResult shouldWeChangeTheButtons = await OnButtonSelected(action);
                _preventUpdate = false;
                // This rearrange clears the row, so the re-enable loop below only touches buttons
                // added back afterwards.
                ArrangeSubviews();
                if (shouldWeChangeTheButtons == ButtonSelectedResult.DontChangeButtons || shouldWeChangeTheButtons == ButtonSelectedResult.NavigationCancelled)
                {
                    for (int buttonPosition = 0; buttonPosition < _buttonRow.ChildCount; buttonPosition++)
                    {
                        AppCompatButton childWeAreProcessing = _buttonRow.GetChildAt(buttonPosition) as AppCompatButton;
                        if (childWeAreProcessing != null)
                        {
                            childWeAreProcessing.Enabled = true;
                        }
                    }
                }
                // Rebuilding creates new buttons, which start enabled.
                if (shouldWeChangeTheButtons == ButtonSelectedResult.ChangeButtons || shouldWeChangeTheButtons == ButtonSelectedResult.NavigationCompleted)
                    UpdateActionItems();

                // Let our client know that we've finished processing what happens when they've pressed a button (via the property BlockButtonInputOnInvoke
                ButtonPressProcessing?.Invoke(this, new ButtonPressProcessingEventArgs(false));
            }
        }

        /// <summary>
        /// A private API used to create a button that should be shown as part of the layout. Passing nil here will create a spacer button.
        /// </summary>
        /// <param name="action"></param>
        private AppCompatButton CreateActionButton(T? action)
        {
            AppCompatButton returnButton = new AppCompatButton(Context);
                // A null action gives an unlabeled gray spacer button.
                if (action != null)
                {
                    ButtonColorizer(returnButton, (T)action);
                    returnButton.Text = ActionStringGenerator((T) action);
                }
                else
                {
                    // This code works for putting a space into the buttons when there are more than 2 rows, if not there is space that remains empty
                    var colorTheme = UmaColors.Gray;
                    var foregroundText = colorTheme.ToForegroundColor();
                    returnButton.Background = _buttonHandling.GenerateBackgroundForButton(colorTheme, _buttonHandling.GetCornersForRounding());
                    returnButton.SetTextColor(foregroundText.ToUIColor());
                }
            returnButton.SetAllCaps(false);
            return returnButton;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Rebuilds the whole button row on every measure pass while no action is running,
            // before the base measure, so the children just added are measured too.
            if (!_preventUpdate)
                UpdateActionItems();
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>
        /// created so we could create a second call on measure for the toolbar. This is so if we have freq ref or log-off we can arrange the subviews inside toolbar when the app starts.
        /// </summary>
        private void UpdateActionItems()
        {
            if (_hiddenActionsButton == null)
            {
                _hiddenActionsButton = new AppCompatImageButton(Context);
                _hiddenActionsButton.Click += (sender, args) => HiddenActionButtonSelected();
            }
            // Overflow button layout: wrap content with the panel margins, centered.
            LinearLayout.LayoutParams btnLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            btnLayoutParams.SetMargins(_paddingWidthSize, _paddingHeightSize, _paddingWidthSize, _paddingHeightSize);  //for ButtonLogOff and ButtonFrequentReferencing
            btnLayoutParams.Gravity = GravityFlags.Center;
            _hiddenActionsButton.LayoutParameters = btnLayoutParams;

            // Internal button padding is 25 dp left and right and 8 dp top and bottom; action
            // buttons use the same values.
            int paddingLeftRightSize = (int)25.ConvertDpToPixel(Context) ;
            int paddingTopBottomSize = (int)8.ConvertDpToPixel(Context);
            _hiddenActionsButton.SetPadding(paddingLeftRightSize, paddingTopBottomSize, paddingLeftRightSize, paddingTopBottomSize);

            Drawable hiddenActionsButtonDrawable;
            if (ImageHelper.TryGetDrawable(out hiddenActionsButtonDrawable, Application.Context, Resource.Drawable.ic_more_horiz_white))
            {
                hiddenActionsButtonDrawable = DrawableCompat.Wrap(hiddenActionsButtonDrawable);
                _hiddenActionsButton.SetImageDrawable(hiddenActionsButtonDrawable);
            }
            var colorTheme = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.WeltadorCustomGrayMedium));
            _hiddenActionsButton.SetBackgroundColor(colorTheme);

            // Start by clearing down existing subviews and registered actions.
            _maxButtonWidth = 0;
            // Measure(0, 0) is an unspecified spec, giving the natural width that the space budget
            // below depends on.
            _hiddenActionsButton.Measure(0, 0);
            _hiddenActions.Clear();
            _buttonRow.RemoveAllViews();

            // Only update if Actions are not null and the count > 0.
            if (Actions != null && Actions.Any())
            {
                // New collections each pass, so buttons from earlier passes no longer resolve to
                // actions.
                _dicActionLookup = new Dictionary<AppCompatButton, T>();
                _hiddenActions = new List<T>();

                // Calculate the amount of space we should consume (this button width, plus some padding)
                double totalUsedSpace = _hiddenActionsButton.MeasuredWidth + (int)40.ConvertDpToPixel(Context);

                // Iterate through each of our actions to add them into the Actions collection
                foreach (T action in Actions)
                {
                    var actionButton = CreateActionButton(action);
                    // Attach our action button handler
                    actionButton.Click += ActionButton_Click;

                    // Setup our layout parameters so that buttons fill their local space, with the required amount of padding between them
                    var layoutParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
                    layoutParams.SetMargins(_paddingWidthSize, _paddingHeightSize, _paddingWidthSize, _paddingHeightSize);
                    actionButton.LayoutParameters = layoutParams;
                    actionButton.SetPadding(paddingLeftRightSize, paddingTopBottomSize, paddingLeftRightSize, paddingTopBottomSize);
                    actionButton.SetHeight((int) 40.ConvertDpToPixel(Context));
                    actionButton.SetMinimumHeight(10);

                    _dicActionLookup.Add(actionButton, action);
                    actionButton.Measure(0, 0);
                    totalUsedSpace = totalUsedSpace + actionButton.MeasuredWidth;
                        // A null PriorityActions makes every action eligible for the row;
                        // otherwise only listed ones are, and the rest always go to the popup.
                        if (PriorityActions == null || (PriorityActions != null && PriorityActions.Contains(action)))
                        {
                            // With the default limit of 2, a third eligible action goes to the
                            // popup even if it would fit.
                            if (MaxItemsPerRow == null || (MaxItemsPerRow != null && _buttonRow.ChildCount < MaxItemsPerRow))
                            {
                                // Uses the row width from the previous measure pass; before the
                                // first one it is 0, so everything goes to the popup. Once one
                                // action misses, later ones are still tried against a total that
                                // includes it.
                                if (totalUsedSpace < _buttonRow.MeasuredWidth)
                                {
                                    _buttonRow.AddView(actionButton);
                                    continue; // this just makes the code more readable.
                                }
                            }
                        }

                        // If this action item is not priority, we need to add it to our hidden actions
                        _hiddenActions.Add(action);

                        // And, calculate what would be it's biggest possible width once shown in the popup, so we know how much space
                        // we need to allocate in our popup window
                        actionButton.Measure(0, 0);
                        if (actionButton.MeasuredWidth > _maxButtonWidth)
                            _maxButtonWidth = actionButton.MeasuredWidth;
                }

                // If we have any hidden actions, we need to add the hidden actions button to our button row
                if (_hiddenActions.Any())
                {
                    _buttonRow.AddView(_hiddenActionsButton);
                }

                // Dismiss any popup window that happens to be opened up otherwise the text label will not be updated!!!
                _hiddenActionsPopup?.Dismiss();
            }

            // finally, we want to add some padding to allow for the line spacing
            _maxButtonWidth = _maxButtonWidth + (int)20.ConvertDpToPixel(Context);

        }

        /// <summary>
        /// Shows or hides the popup action menu listing our non priority actions
        /// </summary>
        private void HiddenActionButtonSelected()
        {
            // Create a list adapter for our popup list options using our hidden action list (i.e. not all buttons)
            var hiddenListAdapter = new HiddenListAdapter(Context, Android.Resource.Layout.SimpleDropDownItem1Line, Android.Resource.Id.Text1, _hiddenActions, ButtonColorizer, ButtonSelected, ActionStringGenerator);

            // Create a listview containing all of our buttons
            var listView = new ListView(Context);
            listView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 1f);
            listView.Adapter = hiddenListAdapter;

            // Register for an event so we can dismiss the popup when the user presses a button
            hiddenListAdapter.OnItemClicked += HiddenListAdapter_OnItemClicked;

            // Create a popup to encapsulate our list view
            _hiddenActionsPopup = new PopupWindow(listView, WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent, true);
            _hiddenActionsPopup.OutsideTouchable = true;

            // Set it's background color to something reasonable
            Drawable popupBackgroundDrawable;
            if (ImageHelper.TryGetDrawable(out popupBackgroundDrawable, Application.Context, Resource.Drawable.dropdown_shadow))
            {
                popupBackgroundDrawable = DrawableCompat.Wrap(popupBackgroundDrawable);
                _hiddenActionsPopup.SetBackgroundDrawable(popupBackgroundDrawable);
            }

            // Make it elevated
            if (!_preLollipop)
            {
                _hiddenActionsPopup.Elevation = 10;
            }
            // Width comes from the last UpdateActionItems pass.
            _hiddenActionsPopup.Width = _maxButtonWidth;

            // Measure popup height after it has been shown.
            _hiddenActionsPopup.ContentView.Measure(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            var popupShowUpward = 0;
            var buttonToggleViewLocation = new int[2];
            _hiddenActionsButton.GetLocationOnScreen(buttonToggleViewLocation);

            // Logic to determine whether the popup will extend beyond the screen height and cover system area.
            if (buttonToggleViewLocation[1] + _hiddenActionsButton.Height + _hiddenActionsPopup.ContentView.MeasuredHeight >
                _hiddenActionsPopup.GetMaxAvailableHeight(_hiddenActionsButton))
            {
                // Allow popup to show upward based on popup height value
                popupShowUpward = -1 * (_hiddenActionsButton.MeasuredHeight + _hiddenActionsPopup.ContentView.MeasuredHeight);
            }
            else
            {
                // Otherwise it sits a small offset below, one tenth of the button height.
                popupShowUpward = (_hiddenActionsButton.Height) / 10;
            }

            // Show the popup
            PopupWindowCompat.ShowAsDropDown(_hiddenActionsPopup, _hiddenActionsButton, 0, popupShowUpward, (int)GravityFlags.End);
        }

        /// <summary>
        /// Dismisses the popup when a list item has been pressed
        /// </summary>
        private void HiddenListAdapter_OnItemClicked(object sender, EventArgs e)
        {
            _hiddenActionsPopup.Dismiss();
        }

        /// <summary>
        /// This private class contains a custom UI Element for displaying the non priority actions in a popup view
        /// </summary>
        internal class HiddenListAdapter : ArrayAdapter<T>
        {
            public event EventHandler OnItemClicked;

            private PanelViewButtonHandling _buttonHandling = new PanelViewButtonHandling();

            /// <summary>
            /// A dictionary that allows us to map from UI button to the underlying Action or String being represented on it.
            /// </summary>
            private Dictionary<AppCompatButton, T> _dicActionLookup = new Dictionary<AppCompatButton, T>();

            private Action<AppCompatButton, T> _buttonColorizer;
            private Action<AppCompatButton, T> _buttonSelected;
            private Func<T, string> _actionStringGenerator;

            /// <summary>
            /// Called by the system when creating an instance of the layout.
            /// </summary>
            public HiddenListAdapter(Context context, int resource, int textViewResourceId, List<T> objects, Action<AppCompatButton, T> buttonColorizer, Action<AppCompatButton, T> buttonSelected, Func<T, string> actionStringGenerator) : base(context, resource, textViewResourceId, objects)
            {
                _buttonColorizer = buttonColorizer;
                _buttonSelected = buttonSelected;
                _actionStringGenerator = actionStringGenerator;
                _dicActionLookup = new Dictionary<AppCompatButton, T>();
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // ArrayAdapter stores T, so this is never null here and the spacer branch is not
                // reached.
                T? actionAtPosition = GetItem(position);
                LinearLayout cell = convertView as LinearLayout;
                if (cell == null)
                {
                    cell = new LinearLayout(parent.Context)
                    {
                        Orientation = Android.Widget.Orientation.Vertical,
                        LayoutParameters = new AbsListView.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                    };
                    cell.AddView(new AppCompatButton(parent.Context, null,
                        Resource.Attribute.buttonBarButtonStyle));
                    // Index 0 must stay the button; the empty view after it is only filler.
                    cell.AddView(new View(parent.Context));
                }
                var row = (AppCompatButton)cell.GetChildAt(0);
                if (actionAtPosition != null)
                {
                    row.Text = _actionStringGenerator((T)actionAtPosition);
                    _buttonColorizer(row, (T)actionAtPosition);
                    // Recycled cells keep earlier handlers, so they are removed before being added again.
                    row.Click -= ActionButton_Click;
                    row.Click += ActionButton_Click;
                    row.Click -= OnItemClicked;
                    row.Click += OnItemClicked; // this is for the dismissal of the parent popup.
                    // A recycled button is remapped to the action at its current position.
                    _dicActionLookup[row] = (T) actionAtPosition;
                }
                else
                {
                    // This code works for putting a space into the buttons when there are more than 2 rows, if not there is space that remains empty
                    var colorTheme = UmaColors.Gray;
                    var foregroundText = colorTheme.ToForegroundColor();
                    row.Background = _buttonHandling.GenerateBackgroundForButton(colorTheme, _buttonHandling.GetCornersForRounding());
                    row.SetTextColor(foregroundText.ToUIColor());
                }
                row.SetAllCaps(false);
                row.SetMinimumHeight(10);
                row.SetHeight((int)40.ConvertDpToPixel(Context));
                
                LinearLayout.LayoutParams btnLayoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
                btnLayoutParams.Gravity = GravityFlags.Center;
                // Margins in raw pixels, not dp; SDK 21 and below uses 10 px on every side.
                btnLayoutParams.SetMargins(15, 12, 15, 12);  // Margins for Popup buttons

                row.LayoutParameters = btnLayoutParams;
                row.SetPadding(0, 0, 0, 0);

                // Bottom padding is bigger than top padding in android devices which has 5.0 and 6.0 android version.
                // So changed the Margin value.
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Lollipop)
                {
                    btnLayoutParams.SetMargins(10, 10, 10, 10);
                }

                return cell;
            }

            private void ActionButton_Click(object sender, EventArgs e)
            {
                var button = sender as AppCompatButton;
                if (button != null && _dicActionLookup.ContainsKey(button))
                {
                    _buttonSelected(button, _dicActionLookup[button]);
                }
            }
        }

        /// <summary>
        /// An instance of this class is copied to all instances of a view that display an action result, to handle the background of
        /// the button state consistently.
        /// </summary>
        public class PanelViewButtonHandling
        {
            /// <summary>
            /// The radius that we give to our corners in this paradigm.
            /// </summary>
            const float CornerRadius = 5.0f;
            /// <summary>
            /// Helper function to generate a clear rounded rect shape with uniform corner roundings on all corners (i.e. [5, 5, 5, 5, 5, 5, 5, 5] order
            /// (top left, bottom right, bottom right ... etc)
            /// </summary>
            /// <returns></returns>
            public float[] GetCornersForRounding()
            {
                // Eight values, one x/y radius pair per corner, as GradientDrawable.SetCornerRadii
                // needs.
                return new float[] { CornerRadius, CornerRadius, CornerRadius, CornerRadius, CornerRadius, CornerRadius, CornerRadius, CornerRadius };
            }

            /// <summary>
            /// Generates a stateful background for a button with an appropriate shade for highlighted mode and standard definition mode.
            /// </summary>
            /// <param name="color"></param>
            /// <returns></returns>
            public Drawable GenerateBackgroundForButton(UmaColor color, float[] roundedCorners)
            {
                var highlightedUmaColor = color.Tint(UmaColors.Black, 0.2);
                var standardStateDrawable = new GradientDrawable();
                standardStateDrawable.SetShape(ShapeType.Rectangle);
                standardStateDrawable.SetColor(color.ToUIColor());
                standardStateDrawable.SetCornerRadii(roundedCorners);

                var highlightedStateDrawable = new GradientDrawable();
                highlightedStateDrawable.SetShape(ShapeType.Rectangle);
                highlightedStateDrawable.SetColor(highlightedUmaColor.ToUIColor());
                highlightedStateDrawable.SetCornerRadii(roundedCorners);

                var disabledStateDrawable = new GradientDrawable();
                disabledStateDrawable.SetShape(ShapeType.Rectangle);
                // Disabled state keeps the base RGB at alpha 75 of 255, about 29% opaque.
                disabledStateDrawable.SetColor(Android.Graphics.Color.Argb(75, (int)color.R, (int)color.G, (int)color.B));
                disabledStateDrawable.SetCornerRadii(roundedCorners);

                var returnState = new StateListDrawable();
                // Order matters: the first matching state set wins, so the disabled entry is only
                // reached when the enabled entries do not apply.
                returnState.AddState(new int[] { -Android.Resource.Attribute.StatePressed, Android.Resource.Attribute.StateEnabled }, standardStateDrawable);           // Gray with no arrows
                returnState.AddState(new int[] { Android.Resource.Attribute.StatePressed, Android.Resource.Attribute.StateEnabled }, highlightedStateDrawable);       // Darker Gray
                returnState.AddState(new int[] { -Android.Resource.Attribute.StateEnabled }, disabledStateDrawable);                                                  // Transparent version of Gray
                return returnState;
            }
        }
    }
}
