/*
 * Shows an element page as a scrolling column: an element list followed by a grid of command
 * buttons, plus a loading bar. The page comes from the constructor or from the resolver. Its
 * events are subscribed at construction and removed in OnDestroy, and the fragment is retained so
 * the same page survives configuration changes. The content is rebuilt when the view is created,
 * when the page's primary element changes, and on any navigation other than a refresh. While the
 * page reports updates in progress, the menu is disabled and back presses are consumed.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.UI.Elements;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Helpers;
using WelriVio.UI.Navigation;
using AndroidX.Core.Content;
using System;

namespace WelriVio.Framework.UI.Commands
{
    public sealed class CommandPageFragment : WelriVio.UI.Controls.UmaFragment, INavigatedTo
    {
        ElementPage _page;
        ScrollView _scrollView;
        ProgressBar _progressBar;
        bool _hasNavigatedTo;

        /// <summary>
        /// The platform uses the parameterless constructor to recreate a fragment, so the page then
        /// comes from the resolver.
        /// </summary>
        public CommandPageFragment()
            : this(null)
        {
        }

        public CommandPageFragment(ElementPage page)
        {
            // Make sure that we retain the fragment across configuration changes
            // https://developer.android.com/reference/android/app/Fragment.html#setRetainInstance(boolean)
            RetainInstance = true;

            // Reuse the page after configuration changes
            PreparePage(page ?? Resolver.Resolve<ElementPage>());
        }

        void PreparePage(ElementPage page)
        {
            _page = page;
            _page.PropertyChanged += Page_PropertyChanged;
            _page.Elements.PropertyChanged += Elements_PropertyChanged;
            _page.UpdatingState.IsAnythingUpdatingChanged += UpdatingState_IsAnythingUpdatingChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CommandsPage, container, attachToRoot: false);

            _scrollView = view.FindViewById<ScrollView>(Resource.Id.Scroll_View);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressbar_loading);
            _progressBar.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.progressbarstyle);

            UpdateElementsAndCommands();

            return view;
        }

        void UpdateElementsAndCommands()
        {
            // Events that arrive before OnCreateView has created the scroll view do nothing here;
            // the content is built once the view exists.
            if (_page == null || _scrollView == null)
                return;

            // Every call rebuilds the whole content, discarding the previous element list and
            // command grid.
            _scrollView.RemoveAllViews();

            var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var contentView = new LinearLayout(Context);
            contentView.Orientation = Orientation.Vertical;

            var elementList = new ElementListView(Context) { ElementList = _page.Elements, LayoutParameters = layout };
            contentView.AddView(elementList);

            var gridView = new CommandButtonGridView(Context, _page.Commands) { };
            gridView.SetPaddingDp(8);
            gridView.SetClipToPadding(false);
            contentView.AddView(gridView);

            _scrollView.AddView(contentView);

            // Update title
            var actualActivity = Activity;
            if (actualActivity != null)
                actualActivity.Title = _page.Title;
        }

        void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                // Update title
                var actualActivity = Activity;
                if (actualActivity != null)
                    actualActivity.Title = _page.Title;
            }
        }

        void UpdatingState_IsAnythingUpdatingChanged(object sender, EventArgs e)
        {
            var actualActivity = Activity;
            if (actualActivity != null)
                actualActivity.ForceDisableMenu = _page.UpdatingState.IsAnythingUpdating;

            UpdateProgressVisibility();
        }

        void UpdateProgressVisibility()
        {
            // The bar is touched only once the view exists and while its Java peer is alive. It
            // shows only when there is no primary element yet and something is updating.
            if (_progressBar != null && _progressBar.Handle != IntPtr.Zero)
                _progressBar.Visibility = _page.Elements.PrimaryElement == null && _page.UpdatingState.IsAnythingUpdating ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void OnDestroy()
        {
            if (_page != null)
            {
                _page.PropertyChanged -= Page_PropertyChanged;
                _page.Elements.PropertyChanged -= Elements_PropertyChanged;
                _page.UpdatingState.IsAnythingUpdatingChanged -= UpdatingState_IsAnythingUpdatingChanged;
            }

            base.OnDestroy();
        }

        public override NavigationBackResult OnBackPressed()
        {
            if (_page.UpdatingState.IsAnythingUpdating)
                return NavigationBackResult.Consume;

            return base.OnBackPressed();
        }

        void Elements_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of PrimaryElement triggers a rebuild; other element property changes
            // are ignored.
            if (_page.Elements != null && e.PropertyName == "PrimaryElement")
                UpdateElementsAndCommands();
        }

        public void OnNavigatedTo(NavigatedToArgs args)
        {
            // A refresh that comes as the first navigation is treated as a new one, so the page is
            // navigated to at least once. A first Refresh calls the page with New, while a later
            // Refresh skips both the page call and the rebuild.
            if (!_hasNavigatedTo && args.NavigationMode == NavigationMode.Refresh)
                args = new NavigatedToArgs(NavigationMode.New, args.Parameter);

            if (args.NavigationMode != NavigationMode.Refresh)
            {
                _page.OnNavigatedTo(args);
                UpdateElementsAndCommands();
            }

            _hasNavigatedTo = true;
        }
    }
}
