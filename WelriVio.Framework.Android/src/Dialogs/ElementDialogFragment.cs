/*
 * Hosts an ElementDialog in an Android dialog fragment. The caller assigns ElementDialog before
 * the view is built, and OnCreateView fills a branded toolbar, an element list and a command panel
 * from it. When the ElementDialog raises Closed, the fragment reports its Result as an
 * ExecuteResult and dismisses itself. Initial focus is applied on the list's first layout pass
 * only.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using System;
using WelriVio.AppData.Execution;
using WelriVio.Framework.UI.Elements;
using WelriVio.UI.Dialogs;
using WelriVio.Utility;
using WelriVio.UI.Services;
using WelriVio.Framework.UI.Commands;

namespace WelriVio.Framework.UI.Dialogs
{
    public class ElementDialogFragment : UmaResultDialog<ExecuteResult>
    {
        /// <summary>
        /// Set once initial focus has been given to the element list, so it is not applied again.
        /// </summary>
        private bool _initialFocusSet = false;

        private ElementListView _elementListView;
        private IThemeService _themeService;
        private ElementDialog _elementDialog;
        /// <summary>
        /// The setter moves the Closed subscription from the previous dialog to the new one, so
        /// only the current dialog can close this fragment.
        /// </summary>
        public ElementDialog ElementDialog
        {
            get => _elementDialog;
            set
            {
                if (_elementDialog is not null)
                {
                    _elementDialog.Closed -= Dialog_Closed;
                }
                _elementDialog = value;
                if (_elementDialog is not null)
                {
                    _elementDialog.Closed += Dialog_Closed;
                }
            }
        }

        /// <summary>
        /// The dialog is not cancelable, so it can only close through its own Closed event.
        /// RetainInstance keeps this instance, and its ElementDialog, across configuration changes.
        /// </summary>
        public ElementDialogFragment()
        {
            Cancelable = false;
            RetainInstance = true;
        }

        private void Dialog_Closed(object sender, System.EventArgs e)
        {
            // The Result is cast with 'as', so a result that is not an ExecuteResult reaches
            // OnDismissed as null.
            OnDismissed(_elementDialog.Result as ExecuteResult);
            Dismiss();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            SetupDialog(Dialog, 0);

            View view = inflater.Inflate(Resource.Layout.ElementDialog, container, false);

            Toolbar toolbar = view.FindViewById<Toolbar>(Resource.Id.Toolbar);
            toolbar.Title = _elementDialog.Title;

            // Toolbar colours come from branding: the channel background colour for the bar, and
            // the channel text colour for the title and subtitle.
            Resolver.TryResolve(out _themeService);
            toolbar.SetBackgroundColor(_themeService.GetBrandingColor(BrandElement.ChannelBackground).ToUIColor());
            toolbar.SetTitleTextColor(_themeService.GetBrandingColor(BrandElement.ChannelText).ToUIColor());
            toolbar.SetSubtitleTextColor(_themeService.GetBrandingColor(BrandElement.ChannelText).ToUIColor());

            _elementListView = view.FindViewById<ElementListView>(Resource.Id.ElementList);
            _elementListView.ElementList = _elementDialog.Elements;
            _elementListView.ViewTreeObserver.GlobalLayout += ElementListViewTreeObserver_GlobalLayout;

            view.FindViewById<CommandBlockView>(Resource.Id.CommandButtonPanel).Commands = _elementDialog.Commands;

            // The minimum size is 90% of the activity window's visible frame. For example, a
            // 1080x1920 frame gives at least 972x1728.
            Rect displayRectangle = new Rect();
            Window window = Activity.Window;
            window.DecorView.GetWindowVisibleDisplayFrame(displayRectangle);
            view.SetMinimumWidth((int)(displayRectangle.Width() * 0.9f));
            view.SetMinimumHeight((int)(displayRectangle.Height() * 0.9f));

            return view;
        }

        /// <summary>
        /// The handler removes itself after its first call, whether or not focus was set. If
        /// ElementList is still null at that point, initial focus is never applied.
        /// </summary>
        private void ElementListViewTreeObserver_GlobalLayout(object sender, EventArgs e)
        {
            if (_elementListView?.ElementList is not null && !_initialFocusSet)
            {
                _elementListView?.ElementList.SetInitialFocus();
                _initialFocusSet = true;
            }
            _elementListView.ViewTreeObserver.GlobalLayout -= ElementListViewTreeObserver_GlobalLayout;
        }
    }
}
