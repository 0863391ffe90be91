/*
 * Wraps a Frame to navigate and to save and restore per-page state for view models. On every
 * Frame.Navigated event the outgoing data context is deactivated and may save state into a
 * dictionary filed under its back stack depth. Then the new page's DataContext is taken, the page
 * type is logged, and the context receives the state saved for its depth. A new forward navigation
 * discards state at or beyond the new depth, and a reset to root clears it all. The public methods
 * only drive the frame; the state handling follows from the events it raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Resources;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Resources;
using WelriVio.Utility;

namespace WelriVio.UI.Navigation
{
    public sealed class NavigationService : INavigationService
    {
        /// <summary>
        /// Saved page state keyed by Frame.BackStackDepth, the position a page holds in the
        /// navigation history.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, object>> _pageStates;
        private readonly Frame _frame;
        private readonly string _initialFrameState;
        private readonly IInsightsLogger _insights;
        private object _currentDataContext;

        public NavigationService(Frame frame)
            : this(frame, Insights.Current)
        {
        }

        public NavigationService(Frame frame, IInsightsLogger insights)
        {
            // Serialized state of an empty frame, taken before the argument check;
            // NavigateToRoot(Type) restores it to wipe the history.
            _initialFrameState = new Frame().GetNavigationState();

            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            _pageStates = new Dictionary<int, Dictionary<string, object>>();
            _frame = frame;
            _frame.Navigated += Frame_Navigated;
            _insights = insights;
        }

        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            // The previous page's context must be handled before _currentDataContext is replaced,
            // or its state could not be saved.
            OnNavigateFrom(e, _currentDataContext);

            _currentDataContext = (e.Content as FrameworkElement)?.DataContext;

            _insights?.TrackNavigate(e.SourcePageType?.FullName);

            OnNavigateTo(e, _currentDataContext);
        }

        private void OnNavigateTo(NavigationEventArgs e, object dataContext)
        {
            if (dataContext is INavigationAware na)
            {
                if (e.NavigationMode == Windows.UI.Xaml.Navigation.NavigationMode.New)
                {
                    // A new navigation (not back, not forward).

                    // Remove the page state for all pages on the fore side of the current back stack depth.
                    foreach (var depth in _pageStates.Keys.Where(x => x >= _frame.BackStackDepth).ToArray())
                    {
                        // Example: a New navigation from a page at depth 0 first stores that
                        // page's state under 0 in OnNavigateFrom, and the frame is then at depth
                        // 1, so keys 1 and up from an older branch are dropped while key 0
                        // survives for a later Back.
                        _pageStates.Remove(depth);
                    }

                    // There is not state to bring back it.
                    na.OnNavigatedTo(e, null);
                }
                else
                {
                    // navigating to an old page
                    // Page state should be available for "depth"
                    if (!_pageStates.TryGetValue(_frame.BackStackDepth, out var state))
                    {
                        state = null;                    
                    }

                    // Going back from that page at depth 1 reads key 0 and receives the dictionary
                    // the earlier page filled; a missing key gives null.
                    na.OnNavigatedTo(e, state);
                }         
                
            }

            if (dataContext is IActivable ia)
            {
                ia.IsActive = true;
            }
        }

        private void OnNavigateFrom(NavigationEventArgs e, object dataContext)
        {
            if (dataContext is IActivable ia)
            {
                ia.IsActive = false;
            }

            if (dataContext is INavigationAware na)
            {
                var state = new Dictionary<string, object>();
                na.OnNavigatedFrom(e, state);

                int depth;
                switch (e.NavigationMode)
                {
                    case Windows.UI.Xaml.Navigation.NavigationMode.Back:
                        // BackStackDepth is already updated; the page left was one level deeper.
                        depth = _frame.BackStackDepth + 1;
                        break;
                    case Windows.UI.Xaml.Navigation.NavigationMode.New:
                    case Windows.UI.Xaml.Navigation.NavigationMode.Forward:
                        // BackStackDepth is already updated; the page left was one level higher.
                        depth = _frame.BackStackDepth - 1;
                        break;
                    case Windows.UI.Xaml.Navigation.NavigationMode.Refresh:
                    default:
                        // The current page.
                        depth = _frame.BackStackDepth;
                        break;
                }

                // An existing entry for the depth is overwritten, so each depth holds only the
                // state of the page that last left it.
                _pageStates[depth] = state;

            }
        }

        public bool Navigate(Type pageType, object navParam = null)
        {
            return _frame.Navigate(pageType, navParam);
        }

        /// <summary>
        /// Each GoBack raises Navigated, so every page passed on the way back saves its state and
        /// each intermediate view model is activated in turn.
        /// </summary>
        public bool NavigateToRoot()
        {
            // Go back all page in the backstack.
            while (_frame.CanGoBack)
            {
                _frame.GoBack();
            }

            return true;
        }

        public bool NavigateToRoot(Type pageType, object navParam = null)
        {
            // Reset to the initial frame state, 
            _frame.SetNavigationState(_initialFrameState);

            // The saved states belong to a history that no longer exists, so they are cleared
            // before the new root page is shown.
            _pageStates.Clear();

            // Navigate to the new content.
            return Navigate(pageType, navParam);
        }

        /// <summary>
        /// If the page type is already current nothing moves; otherwise it steps back one page at a
        /// time and stops on the first match. With no match the back stack is emptied, the frame is
        /// left on its root page and false is returned.
        /// </summary>
        public bool NavigateBackTo(Type pageType)
        {
            if (_frame.SourcePageType == pageType)
                return true;

            while (_frame.CanGoBack)
            {
                _frame.GoBack();

                if (_frame.SourcePageType == pageType)
                    return true;
            }

            return false;
        }

        public bool CanNavigateBack()
        {
            return _frame.CanGoBack;
        }

        public bool NavigateBack()
        {
            if (_frame.CanGoBack)
            {
                _frame.GoBack();
                return true;
            }

            return false;
        }
    }
}
