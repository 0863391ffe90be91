/*
 * Collects performance timings and log messages from any thread, marshals them onto the UI
 * dispatcher, and shows them as two hover-revealed lists with colour-coded entries. Both the
 * IPerfLogger and ILogger entry points funnel into a private method that re-invokes itself on the
 * UI thread before touching the collections or header text blocks. Each list is cleared only when
 * every entry in it is more than two seconds old, so a burst of activity stays visible together.
 * Performance entries also get proportional timeline bars, recomputed after every addition.
 */
using WelriVio.UI.Observables;
using WelriVio.Utility;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Diagnostics
{
    /// <summary>
    /// A user control to display global debugging information.
    /// </summary>
    public sealed partial class DebugDisplay : UserControl, IPerfLogger, ILogger, IDisposable
    {
        public DebugDisplay(ILogger parentLogger)
        {
            _parentLogger = parentLogger;
            // InitializeComponent must run first because the named elements assigned below are
            // created by it.
            this.InitializeComponent();

            // Comparer orders newest start time first.
            _perfItems.Sort = (a, b) => b.At.CompareTo(a.At);
            PerfItems.ItemsSource = _perfItems;
            LogItems.ItemsSource = _logItems;
        }

        #region IPerfLogger
        void IPerfLogger.Log(string group, string name, int milliseconds)
        {
            PerfLog(group, name, milliseconds);
        }

        /// <summary>
        /// async void lets the interface call return immediately; when called off the UI thread it
        /// queues a call to itself on the dispatcher and exits, so everything below runs on the UI
        /// thread.
        /// </summary>
        private async void PerfLog(string group, string name, int milliseconds)
        {
            if (!Dispatcher.HasThreadAccess)
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => PerfLog(group, name, milliseconds));
                return;
            }

            // Remove old items.
            var removeIfBefore = DateTime.Now.Subtract(TimeSpan.FromSeconds(2));
            // The whole list is dropped only when no entry is recent; one fresh entry keeps all
            // older ones.
            if (_perfItems.All(x => x.At < removeIfBefore))
                _perfItems.Clear();
            var item = new DisplayItem()
            {
                ID = $"{group}-{name}",
                Label = $"{group}-{name}: {milliseconds}ms",
                Milliseconds = milliseconds,
                At = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(milliseconds))
            };
            // Gray and red are decided by duration before the duplicate check, so a repeated ID is
            // yellow only when it took 20 to 400 ms.
            if (item.Milliseconds < 20)
                item.Foreground = new SolidColorBrush(Colors.Gray);
            else if (item.Milliseconds > 400)
                item.Foreground = new SolidColorBrush(_red);
            else if (_perfItems.Any(x => x.ID == item.ID))
                item.Foreground = new SolidColorBrush(Colors.Yellow);
            else
                item.Foreground = new SolidColorBrush(Colors.White);
            _perfItems.Add(item);
            var totalDuration = _perfItems.Select(x => x.Milliseconds).Sum();
            // Span runs from the earliest start to the latest end. With entries starting at 0 ms
            // for 100 ms and at 50 ms for 200 ms, the header reads "2 perf entries (300ms over
            // 250ms)".
            var maxAtDelta = _perfItems.Max(x => x.At.AddMilliseconds(x.Milliseconds));
            var minAtDelta = (int)maxAtDelta.Subtract(_perfItems.Min(x => x.At)).TotalMilliseconds;
            PerfHeaderTextBlock.Text = $"{_perfItems.Count} perf entries ({totalDuration}ms over {minAtDelta}ms)";
            PerfHeaderTextBlock.Foreground = _perfItems.Any(x => x.Milliseconds > 400) ? new SolidColorBrush(_red) : new SolidColorBrush(Colors.White);
            UpdatePerfBars();
        }

        private void UpdatePerfBars()
        {
            // With fewer than two entries no bars are computed.
            if (_perfItems.Count < 2)
                return;
            var minAt = _perfItems.Min(x => x.At);
            var maxAt = _perfItems.Max(x => x.At.AddMilliseconds(x.Milliseconds));
            var timeDelta = maxAt.Subtract(minAt).TotalMilliseconds;
            const double UnitScale = 100;
            // Maps the whole span onto 0 to 100 units. With a 250 ms span the scale is 0.4, so an
            // entry starting 50 ms in and lasting 200 ms gets BarLeft 20 and BarWidth 80.
            var msScale = UnitScale / timeDelta;
            foreach (var i in _perfItems)
            {
                var milliDelta = i.At.Subtract(minAt).TotalMilliseconds;
                i.BarLeft = milliDelta * msScale;
                i.BarWidth = i.Milliseconds * msScale;
            }
        }
        #endregion

        #region ILogger
        void ILogger.Log(string message, MessageType messageType)
        {
            // Forwards to the parent logger before the local display, and does so regardless of
            // message type.
            _parentLogger?.Log(message, messageType);
            LogDebug(message, messageType);
        }

        private async void LogDebug(string message, MessageType messageType)
        {
            if (!Dispatcher.HasThreadAccess)
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => LogDebug(message, messageType));
                return;
            }

            // The type filter runs after the thread hop, so Debug and Info still reach the parent
            // but never the list.
            if (messageType == MessageType.Debug || messageType == MessageType.Info)
                return;
            // Remove old items.
            var removeIfBefore = DateTime.Now.Subtract(TimeSpan.FromSeconds(2));
            if (_logItems.All(x => x.At < removeIfBefore))
                _logItems.Clear();
            var item = new DisplayItem()
            {
                Label = $"{messageType} - {message}",
                At = DateTime.Now
            };
            switch (messageType)
            {
                case MessageType.Warning: item.Foreground = new SolidColorBrush(Colors.Yellow); break;
                case MessageType.Error: item.Foreground = new SolidColorBrush(_red); break;
                default: item.Foreground = new SolidColorBrush(Colors.White); break;
            }
            // Inserted at index 0 so the newest message is at the top.
            _logItems.Insert(0, item);
            LogHeaderTextBlock.Text = $"{_logItems.Count} log entries";
            // Header turns red while any Error entry remains, by comparing brush colours against
            // _red; otherwise it is yellow.
            LogHeaderTextBlock.Foreground = _logItems.Any(x => x.Foreground.Color == _red) ? new SolidColorBrush(_red) : new SolidColorBrush(Colors.Yellow);
        }
        #endregion

        private void PerfHeaderHeader_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            PerfItems.Visibility = Visibility.Visible;
            LogItems.Visibility = Visibility.Collapsed;
            ItemsDisplay.Visibility = Visibility.Visible;
        }

        private void LogHeader_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            PerfItems.Visibility = Visibility.Collapsed;
            LogItems.Visibility = Visibility.Visible;
            ItemsDisplay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaving the control hides both lists and their container, undoing either header hover.
        /// </summary>
        protected override void OnPointerExited(PointerRoutedEventArgs e)
        {
            base.OnPointerExited(e);
            PerfItems.Visibility = Visibility.Collapsed;
            LogItems.Visibility = Visibility.Collapsed;
            ItemsDisplay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Disposing this control disposes the parent logger it was given, if that logger is
        /// IDisposable.
        /// </summary>
        public void Dispose()
        {
            (_parentLogger as IDisposable)?.Dispose();
        }

        private void LogItem_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            var item = (TextBlock)sender;
            // Toggles between a two-line preview and no line limit, since a MaxLines of 0 means
            // unlimited.
            item.MaxLines = item.MaxLines == 2 ? 0 : 2;
        }

        private ILogger _parentLogger;

        private ViewableCollection<DisplayItem> _perfItems = new ViewableCollection<DisplayItem>();
        private ObservableCollection<DisplayItem> _logItems = new ObservableCollection<DisplayItem>();
        /// <summary>
        /// Used both to paint errors and as the value the log header compares brush colours
        /// against.
        /// </summary>
        private Color _red = Color.FromArgb(255, 255, 64, 64);

        /// <summary>
        /// Only BarLeft and BarWidth raise change notifications, because they are the only values
        /// changed after an item is added; the rest are set once at creation.
        /// </summary>
        private class DisplayItem : ObservableBase
        {
            private double _barLeft;
            private double _barWidth;

            public string Label { get; set; }
            public string ID { get; set; }       
            public int Milliseconds { get; set; }
            public DateTime At { get; set; }
            public SolidColorBrush Foreground { get; set; }
            public double BarLeft
            {
                get => _barLeft;
                set
                {
                    // Notifies only on a real change, so rescaling that leaves a bar unchanged
                    // does not refresh its binding.
                    if (_barLeft != value)
                    {
                        _barLeft = value;
                        OnPropertyChanged(() => BarLeft);
                    }
                }
            }

            public double BarWidth
            {
                get => _barWidth;
                set
                {
                    if (_barWidth != value)
                    {
                        _barWidth = value;
                        OnPropertyChanged(() => BarWidth);
                    }
                }
            }
        }
    }
}
