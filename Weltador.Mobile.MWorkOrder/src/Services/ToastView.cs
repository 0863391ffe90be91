/*
 * Shows a message as a popup at the bottom of the screen, with a rounded background and an
 * optional tap action. Show calls CreateView to inflate the layout, fill in Message and wire touch
 * handling, then puts the view in a wrap-content PopupWindow. OnClick is read once when the view
 * is built, to show or hide the view-more image, and again when the view is touched, to run the
 * action.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using System;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Services;

namespace Weltador.Mobile.MWorkOrder.Services
{
    public class ToastView
    {
        public String Message { get; set; }
        public Action OnClick { get; set; }

        public ToastView(String message, Action onClick)
        {
            Message = message;
            OnClick = onClick;
        }

        View CreateView()
        {
            //Inflate the custom view.
            LayoutInflater inflator = LayoutInflater.From(Application.Context);
            View view = inflator.Inflate(Resource.Layout.ToastView, null);

            TextView messageV = view.FindViewById<TextView>(Resource.Id.ToastViewMessageText);
            messageV.TextAlignment = TextAlignment.Center;
            messageV.SetTextColor(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.defaultWhite)));
            messageV.Text = Message;

            LinearLayout toastLayout = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.toastLayout);

            //Create view background
            GradientDrawable shape = new GradientDrawable();
            shape.SetColor(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.rgb557284)));
            shape.SetCornerRadius(8);
            toastLayout.Background = shape;

            // Runs on every touch event (down, up and any move events all land here); OnClick is
            // only invoked on the up event, so a single tap invokes it once.
            toastLayout.Touch += (sender, e) =>
            {
                if (e.Event.Action != MotionEventActions.Up)
                {
                    return;
                }

                int x = (int)e.Event.GetX();
                int y = (int)e.Event.GetY();

                // The event coordinates are relative to toastLayout, and the drawable's bounds
                // span that layout, so this checks that the finger lifted inside the background;
                // lifting at (-5, 10) invokes nothing.
                if (shape.Bounds.Contains(x, y))
                {
                    OnClick?.Invoke();
                }
            };
            // The view-more image only appears when there is an action to run.
            view.FindViewById<ImageView>(Resource.Id.viewMoreImage).Visibility = OnClick != null ? ViewStates.Visible : ViewStates.Gone;
            //Return the view.
            return view;
        }

        public void Show(View parent)
        {
            View popupView = CreateView();

            // The final true makes the popup focusable.
            PopupWindow popupWindow = new PopupWindow(popupView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
            popupWindow.WindowLayoutType = WindowManagerTypes.Toast;
            popupWindow.Elevation = 5.0f;
            // Zero offsets place the popup flush at the bottom.
            popupWindow.ShowAtLocation(parent, GravityFlags.Bottom, 0, 0);
            // Any touch reaching the root view closes the popup.
            popupView.Touch += (sender, e) =>
            {
                popupWindow.Dismiss();
            };
        }
    }
}
