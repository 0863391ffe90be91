/*
 * A modal overlay control that fills the window and hands its outcome back as an awaitable task.
 * ShowAsync registers the dialog in a static set shared by all dialogs and records the focused
 * control. It then attaches the dialog to the window's AppContainer content, or to a new Popup
 * when there is none. Once loaded, it listens to window resizes and to the input pane showing or
 * hiding; each of these reruns UpdateSizes. Dismiss (also reached through Escape) and Close both
 * end in OnClose, which detaches, unsubscribes, restores focus and completes the task with a
 * DialogResult.
 */
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.ViewManagement;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The ScrollViewer part is optional: UpdateSizes skips all keyboard handling when the template
    /// lacks it.
    /// </summary>
    [TemplatePart(Name = ScrollViewerElementName, Type = typeof(ScrollViewer))]
    public class Dialog : ContentControl
    {
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register(nameof(Result), typeof(object), typeof(Dialog), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Dialog), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowDismissProperty = DependencyProperty.Register(nameof(AllowDismiss), typeof(bool), typeof(Dialog), new PropertyMetadata(true));
        /// <summary>
        /// Static, so it is shared by every Dialog instance. Entries are added in ShowAsync and
        /// removed in OnClose.
        /// </summary>
        private static HashSet<Dialog> g_openDialogs = new HashSet<Dialog>();
        private const string ScrollViewerElementName = "ScrollViewer";
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Set by ShowAsync and cleared by OnClose. Clearing it makes a second close complete
        /// nothing, since SetResult on an already-completed source would throw.
        /// </summary>
        private TaskCompletionSource<DialogResult> _resultTcs;
        private Popup _popup;
        /// <summary>
        /// Holds the focused element only when it is a Control. Focus is restored to it at the end
        /// of OnClose.
        /// </summary>
        private Control _previousFocusedControl;

        public Dialog()
        {
            DefaultStyleKey = typeof(Dialog);
            Loaded += Dialog_Loaded;
        }

        public static IEnumerable<Dialog> OpenDialogs
        {
            get
            {
                return g_openDialogs.ToArray();
            }
        }

        public object Result
        {
            get { return GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            // Only ShowAsync and OnClose change IsOpen, so it follows the dialog's membership in
            // the open set.
            private set { SetValue(IsOpenProperty, value); }
        }

        public bool AllowDismiss
        {
            get { return (bool)GetValue(AllowDismissProperty); }
            set { SetValue(AllowDismissProperty, value); }
        }

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Update zoom values when window size changes
            Window.Current.SizeChanged -= Window_SizeChanged;
            Window.Current.SizeChanged += Window_SizeChanged;

            // Update position and size when keyboard animates in or out
            InputPane pane = InputPane.GetForCurrentView();
            // Named handlers are removed first so repeated Loaded events keep a single pair on
            // the shared input pane; OnClose removes them.
            pane.Showing -= InputPane_Changed;
            pane.Hiding -= InputPane_Changed;
            pane.Showing += InputPane_Changed;
            pane.Hiding += InputPane_Changed;
            UpdateSizes();
        }

        private void InputPane_Changed(InputPane sender, InputPaneVisibilityEventArgs args)
        {
            UpdateSizes();
        }

        private void Window_SizeChanged(object sender, WindowSizeChangedEventArgs e)
        {
            UpdateSizes();
        }

        internal ScrollViewer ScrollViewer
        {
            get { return _scrollViewer; }
            private set 
            {
                _scrollViewer = value;
            }
        }

        /// <summary>
        /// Hooked by ShowAsync. It moves keyboard focus into the dialog so OnKeyUp receives Escape,
        /// and then runs the OnOpen hook.
        /// </summary>
        private void FocusOnLoaded(object s, RoutedEventArgs e)
        {
            Focus(FocusState.Programmatic);
            OnOpen();
        }

        private void FocusOnGotFocus(object s, RoutedEventArgs e)
        {
            Focus(FocusState.Programmatic);
            OnOpen();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ScrollViewer = GetTemplateChild(ScrollViewerElementName) as ScrollViewer;
            UpdateSizes();
        }


        /// <summary>
        /// Example: with a 1280x800 window and a keyboard covering 300 px, the content is 1280x800
        /// with a 300 px bottom margin. The scroll extent is therefore 1100, so content under the
        /// keyboard can be scrolled up. With no keyboard the margin is 0 and vertical scrolling is
        /// disabled.
        /// </summary>
        private void UpdateSizes()
        {
            // Provide a fixed width and height for the popup content - matching the size
            // of the window. This is a bit of a trick as the application can still be sized
            // to fill half of a high resolution display, in which case, although the popup
            // will take up the entire screen, it will really only be taking up half the physical
            // screen space.
            this.Width = Window.Current.Bounds.Width;
            this.Height = Window.Current.Bounds.Height;

            if (ScrollViewer != null)
            {
                ((FrameworkElement)ScrollViewer.Content).Width = this.Width;
                ((FrameworkElement)ScrollViewer.Content).Height = this.Height;

                // Take into account virtual keyboard height and possibly scroll the dialog content up
                InputPane pane = InputPane.GetForCurrentView();
                ((FrameworkElement)ScrollViewer.Content).Margin = new Thickness(0, 0, 0, pane.OccludedRect.Height);
                ScrollViewer.VerticalScrollMode = pane.OccludedRect.Height == 0 ? ScrollMode.Disabled : ScrollMode.Auto;
            }
        }

        /// <summary>
        /// Shows the dialog over the app's content (the AppContainer, or a popup without one) and
        /// completes with its result when it is dismissed or closed.
        /// </summary>
        public Task<DialogResult> ShowAsync()
        {
            _resultTcs = new TaskCompletionSource<DialogResult>();
            // Captured before the dialog is attached and focuses itself; otherwise it would record
            // the dialog's own content.
            _previousFocusedControl = FocusManager.GetFocusedElement() as Control;
            g_openDialogs.Add(this);
            IsOpen = true;

            // Removing the handler first keeps a single FocusOnLoaded handler even when ShowAsync
            // runs more than once on the same instance.
            Loaded -= FocusOnLoaded;
            Loaded += FocusOnLoaded;
            // With an AppContainer as window content, the dialog becomes one of its children;
            // otherwise it is hosted in a Popup that OnClose closes and releases.
            AppContainer container = Window.Current.Content as AppContainer;
            if (container != null)
            {
                container.Children.Add(this);
            }
            else
            {
                _popup = new Popup { Child = this, IsOpen = true };
            }

            return _resultTcs.Task;
        }

        public void Dismiss()
        {
            // Does nothing when AllowDismiss is false, whereas Close ignores that flag.
            if (this.AllowDismiss)
            {
                OnClose(new DialogResult(true, null));
            }
        }

        public void Close(object result = null)
        {
            // Close produces Dismissed = false with the caller's value; Dismiss produces Dismissed
            // = true with a null result.
            OnClose(new DialogResult(false, result));
        }

        /// <summary>
        /// Everything is torn down before the task completes, so code resuming after the await
        /// already sees IsOpen false, the dialog removed from OpenDialogs and focus restored.
        /// </summary>
        protected virtual void OnClose(DialogResult result)
        {
            if (this._popup != null)
            {
                this._popup.IsOpen = false;
                this._popup = null;
            }

            AppContainer container = Window.Current.Content as AppContainer;
            if (container != null)
            {
                container.Children.Remove(this);
            }

            Window.Current.SizeChanged -= Window_SizeChanged;
            InputPane closingPane = InputPane.GetForCurrentView();
            closingPane.Showing -= InputPane_Changed;
            closingPane.Hiding -= InputPane_Changed;

            g_openDialogs.Remove(this);
            IsOpen = false;

            if (_previousFocusedControl != null)
            {
                _previousFocusedControl.Focus(FocusState.Programmatic);
            }

            // Null when the dialog was never shown or was already closed, which makes repeated
            // closes complete nothing.
            if (_resultTcs != null)
            {
                _resultTcs.SetResult(result);
                _resultTcs = null;
            }
        }

        /// <summary>
        /// Override point called each time FocusOnLoaded runs after the dialog has taken focus.
        /// </summary>
        protected virtual void OnOpen()
        {
        }

        protected override void OnKeyUp(KeyRoutedEventArgs e)
        {
            // When AllowDismiss is false, Escape is not handled here and goes to the base class
            // like any other key.
            if (AllowDismiss && e.Key == VirtualKey.Escape)
            {
                Dismiss();
                e.Handled = true;
            }
            else
            {
                base.OnKeyUp(e);
            }
        }
    }

    /// <summary>
    /// Dismissed tells whether the dialog ended through Dismiss (true, Result null) or through
    /// Close (false, Result as passed).
    /// </summary>
    public class DialogResult
    {
        public DialogResult(bool dismissed, object result)
        {
            this.Dismissed = dismissed;
            this.Result = result;
        }

        public object Result { get; private set; }
        public bool Dismissed { get; private set; }
    }
}
