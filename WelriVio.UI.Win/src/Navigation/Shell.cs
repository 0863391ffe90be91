/*
 * Hosts the app's templated shell. After the template is applied, it holds the content frame,
 * split view and hamburger toggle found by name. It keeps the system back button in step with the
 * frame's back stack and turns arrow, D-pad, thumbstick and navigation keys into focus moves. The
 * most recently constructed Shell is reachable through Current via a weak reference. Split-view
 * pane and display-mode changes are passed on to MenuOpenTrigger and MenuCollapsedTrigger.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;
using WelriVio.UI.Controls;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Animation;

namespace WelriVio.UI.Navigation
{
    [TemplatePart(Name = RootSplitViewElementName, Type = typeof(SplitView))]
    [TemplatePart(Name = HamburgerMenuButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ContentFrameElementName, Type = typeof(Frame))]
    [Windows.UI.Xaml.Markup.ContentProperty(Name = nameof(MenuContent))]
    public class Shell : Control
    {
        /// <summary>
        /// These names must match the x:Name values in the control template; a missing part leaves
        /// its field null, so IsMenuOpen and IsMenuCollapsed read false and OpenNavigationPane does
        /// nothing.
        /// </summary>
        private const string RootSplitViewElementName = "RootSplitView";
        private const string HamburgerMenuButtonName = "HamburgerMenuButton";
        private const string ContentFrameElementName = "ContentFrame";

        private Windows.UI.Xaml.Controls.Frame _appFrame;
        /// <summary>
        /// Weak so the static does not keep a discarded shell alive; each constructor overwrites
        /// it, so Current is the last Shell built, or null if none exists or it was collected.
        /// </summary>
        private static WeakReference<Shell> _current;
        private SplitView _rootSplitView;
        private ToggleButton _hamburgerMenuButton;

        public Windows.UI.Xaml.Controls.Frame AppFrame { get { return this._appFrame; } }
        public static Shell Current
        {
            get
            {
                Shell current;
                if (_current != null && _current.TryGetTarget(out current))
                    return current;

                return null;
            }
        }

        /// <summary>
        /// Both are false until OnApplyTemplate has found the split view.
        /// </summary>
        public bool IsMenuOpen { get { return _rootSplitView != null && _rootSplitView.IsPaneOpen; } }

        public bool IsMenuCollapsed { get { return _rootSplitView != null && _rootSplitView.DisplayMode == SplitViewDisplayMode.Overlay; } }

        public static readonly DependencyProperty MenuContentProperty =
            DependencyProperty.Register(nameof(MenuContent), typeof(UIElement), typeof(Shell), new PropertyMetadata(null));

        public UIElement MenuContent
        {
            get => (UIElement)GetValue(MenuContentProperty);
            set => SetValue(MenuContentProperty, value);
        }

        public Shell()
        {
            DefaultStyleKey = typeof(Shell);
            _current = new WeakReference<Shell>(this);
            Loaded += AppShell_Loaded;
            KeyDown += AppShell_KeyDown;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous frame first, so reapplying the template leaves no
            // Navigated handler on a frame no longer in use.
            if (_appFrame != null)
                _appFrame.Navigated -= OnNavigatedToPage;
            _appFrame = GetTemplateChild(ContentFrameElementName) as Windows.UI.Xaml.Controls.Frame;
            if (_appFrame != null)
                _appFrame.Navigated += OnNavigatedToPage;

            _rootSplitView = GetTemplateChild(RootSplitViewElementName) as SplitView;
            if (_rootSplitView != null)
            {
                _rootSplitView.RegisterPropertyChangedCallback(SplitView.IsPaneOpenProperty, RootSplitView_IsPaneOpenChanged);
                _rootSplitView.RegisterPropertyChangedCallback(SplitView.DisplayModeProperty, RootSplitView_DisplayModeChanged);
            }

            _hamburgerMenuButton = GetTemplateChild(HamburgerMenuButtonName) as ToggleButton;
        }

        private void AppShell_Loaded(object sender, RoutedEventArgs e)
        {
            var currentView = SystemNavigationManager.GetForCurrentView();
            currentView.AppViewBackButtonVisibility = AppViewBackButtonVisibility.Collapsed;
            currentView.BackRequested += SystemNavigationManager_BackRequested;
        }

        /// <summary>
        /// Consumes the back request only when the frame can go back and no Dialog is open;
        /// otherwise e.Handled stays false, so the request is left for other handlers or the
        /// system.
        /// </summary>
        private void SystemNavigationManager_BackRequested(object sender, BackRequestedEventArgs e)
        {
            if (e.Handled)
                return;

            if (AppFrame != null
                && AppFrame.CanGoBack
                && !Dialog.OpenDialogs.Any())
            {
                e.Handled = true;
                AppFrame.GoBack();
            }
        }

        private void AppShell_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Keys outside the four direction groups leave None, so the event is not marked
            // handled and keeps routing.
            FocusNavigationDirection direction = FocusNavigationDirection.None;
            switch (e.Key)
            {
                case VirtualKey.Left:
                case VirtualKey.GamepadDPadLeft:
                case VirtualKey.GamepadLeftThumbstickLeft:
                case VirtualKey.NavigationLeft:
                    direction = FocusNavigationDirection.Left;
                    break;
                case VirtualKey.Right:
                case VirtualKey.GamepadDPadRight:
                case VirtualKey.GamepadLeftThumbstickRight:
                case VirtualKey.NavigationRight:
                    direction = FocusNavigationDirection.Right;
                    break;

                case VirtualKey.Up:
                case VirtualKey.GamepadDPadUp:
                case VirtualKey.GamepadLeftThumbstickUp:
                case VirtualKey.NavigationUp:
                    direction = FocusNavigationDirection.Up;
                    break;

                case VirtualKey.Down:
                case VirtualKey.GamepadDPadDown:
                case VirtualKey.GamepadLeftThumbstickDown:
                case VirtualKey.NavigationDown:
                    direction = FocusNavigationDirection.Down;
                    break;
            }

            if (direction != FocusNavigationDirection.None)
            {
                // Only a Control can take Focus here; if the next element is not one, the key
                // stays unhandled.
                var control = FocusManager.FindNextFocusableElement(direction) as Control;
                if (control != null)
                {
                    control.Focus(FocusState.Programmatic);
                    e.Handled = true;
                }
            }
        }
        private void OnNavigatedToPage(object sender, NavigationEventArgs e)
        {
            // Example: the first page loaded has BackStackDepth 0, so the button stays collapsed;
            // after navigating to a second page, the depth is 1 and it becomes visible.
            Windows.UI.Core.SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility =
                AppFrame.BackStackDepth > 0
                ? AppViewBackButtonVisibility.Visible
                : AppViewBackButtonVisibility.Collapsed;
        }

        public void OpenNavigationPane()
        {
            // Requests the pane by checking the hamburger toggle; does nothing before the template
            // supplies it.
            if (_hamburgerMenuButton != null)
                _hamburgerMenuButton.IsChecked = true;
        }

        private void OnIsPaneOpenChanged()
        {
            MenuOpenTrigger.NotifyMenuUpdate();
        }

        private void OnDisplayModeChanged()
        {
            MenuCollapsedTrigger.NotifyMenuUpdate();
        }

        /// <summary>
        /// Adapts the RegisterPropertyChangedCallback signature to the parameterless notifier.
        /// </summary>
        private void RootSplitView_IsPaneOpenChanged(DependencyObject sender, DependencyProperty property)
        {
            OnIsPaneOpenChanged();
        }

        private void RootSplitView_DisplayModeChanged(DependencyObject sender, DependencyProperty property)
        {
            OnDisplayModeChanged();
        }
    }
}
