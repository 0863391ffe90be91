/*
 * Shows coloured toast messages one at a time through a queue. Show builds a ToastItem
 * immediately, inflating its layout and choosing colour and icon from the type, then enqueues it.
 * The queue's Changed event runs a loop that displays items in order, waiting 3700 ms after each
 * before the next.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Icons;
using WelriVio.Utility;
using AToast = Android.Widget.Toast;

namespace WelriVio.UI.Services
{
    public sealed class ToastService : IToastService
    {
        /// <summary>
        /// True while a toast is showing and the loop is waiting. Changed calls made during that
        /// wait return at once and leave their items for the running loop.
        /// </summary>
        private bool _showingToast;
        private WatchableQueue<ToastItem> _queue = new WatchableQueue<ToastItem>();

        public ToastService()
        {
            _queue.Changed += QueueOnChanged;
        }

        public void Show(ToastType type, string message)
        {
            _queue.Enqueue(new ToastItem(type, message));
        }

        /// <summary>
        /// Handler calls can overlap because each one yields at the await, and the flag lets only
        /// one loop dequeue at a time. For example, three quick Show calls appear at about 0, 3700
        /// and 7400 ms.
        /// </summary>
        private async void QueueOnChanged(object sender, System.EventArgs eventArgs)
        {
            while (!_showingToast && _queue.Count > 0)
            {
                _showingToast = true;
                _queue.Dequeue().Show();
                await Task.Delay(3700);
                _showingToast = false;
            }
        }

        public sealed class ToastItem
        {
            private AToast _toast;

            public string Message { get; }

            public Images.UmaImage Icon { get; }

            public Android.Graphics.Color BackgroudColor { get; }

            public ToastItem(ToastType type, string message)
            {
                // The toast and its view are built from the application context at enqueue time,
                // not when the toast is shown.
                _toast = new AToast(Application.Context);
                _toast.Duration = ToastLength.Long;

                View toastLayout = LayoutInflater.From(Android.App.Application.Context).Inflate(Resource.Layout.ToastContainer, null);

                UmaColor backgroudColor;
                switch (type)
                {
                    case ToastType.Success:
                        backgroudColor = UmaColors.Success;
                        Icon = IconUtils.Check;
                        break;
                    case ToastType.Warning:
                        backgroudColor = UmaColors.Warning;
                        Icon = IconUtils.Warning;
                        break;
                    case ToastType.Error:
                        backgroudColor = UmaColors.Failure;
                        Icon = IconUtils.Error;
                        break;
                    // Any type value other than Success, Warning or Error gets the info colour and
                    // icon.
                    default:
                        backgroudColor = UmaColors.Info;
                        Icon = IconUtils.Information;
                        break;
                }

                // Only a GradientDrawable background is tinted; any other background keeps the
                // layout's own colour.
                if (toastLayout.Background is Android.Graphics.Drawables.GradientDrawable gradientDrawable)
                {
                    gradientDrawable.SetColor((int)backgroudColor.ToUIColor());
                }
                // The icon is drawn white on the coloured toast.
                Icon = Icon.NewWithColor(UmaColors.White);

                TextView messageText = toastLayout.FindViewById<TextView>(Resource.Id.toastTextView);
                if (messageText != null)
                {
                    messageText.Text = message;
                }

                // Setting Image makes the view rebuild its path and redraw.
                var umaImageView = toastLayout.FindViewById<Images.UmaImageView>(Resource.Id.toastIcon);
                if (umaImageView != null)
                {
                    umaImageView.Image = Icon;
                }

                _toast.View = toastLayout;
            }

            public void Show()
            {
                _toast.Show();
            }
        }
    }
}
