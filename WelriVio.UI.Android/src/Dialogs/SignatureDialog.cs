/*
 * Shows a dialog with a signature pad and Clear and OK buttons, and reports the signature through
 * OnDismissed as PNG bytes or null. The pad view is kept in a field and the fragment is retained,
 * so on recreation OnCreateDialog moves the same pad into the new layout. The OK button's enabled
 * state is carried through the saved state. Both cancelling and dismissing free SignatureImage and
 * turn retention off.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Content;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Filters;
using WelriVio.UI.Helpers;
using WelriVio.Framework;

namespace WelriVio.UI.Dialogs
{
    using Localization;
    using System.IO;
    using Utility;

    public class SignatureDialog : UmaResultDialog<byte[]>
    {
        private const string ConfirmButtonEnabledState = "ConfirmButtonEnabled";

        private SignatureControlView _signatureView;
        private AppCompatButton _confirmButton;

        public Bitmap SignatureImage { get; set; }

        public SignatureDialog()
        {
            RetainInstance = true;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.Signature, null);
            var signatureView = view.FindViewById<LinearLayout>(Resource.Id.SignatureView);
            var signatureTitle = view.FindViewById<LinearLayout>(Resource.Id.SignatureTitle);
            var signatureButtons = view.FindViewById<LinearLayout>(Resource.Id.SignatureButtons);

            if (_signatureView == null)
            {
                _signatureView = new SignatureControlView(signatureView.Context);
                // The pad starts from SignatureImage only when it is first built, and a reused pad
                // keeps what was drawn on it.
                _signatureView.CanvasBitmap = SignatureImage;
            }

            // The pad is 150 dp tall, converted to pixels for this device's screen density.
            LinearLayout.LayoutParams signatureViewLayoutParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, (int)DisplayHelper.ConvertDpToPixel(150, Context));
            _signatureView.LayoutParameters = signatureViewLayoutParam;


            var buttonLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

            // Set confirm button, Click initially disabled as we don't have a signature yet
            _confirmButton = new AppCompatButton(Context);
            _confirmButton.Text = Strings.Ok;
            _confirmButton.LayoutParameters = buttonLayoutParams;
            _confirmButton.Click += (s, e) =>
            {
                // An empty SigData reports null instead of an image.
                if (_signatureView.SigData.Length > 0)
                {
                    var result = _signatureView.CanvasBitmap;

                    using var stream = new MemoryStream();
                    // Create a new bitmap with white background
                    Bitmap whiteBackgroundBitmap = Bitmap.CreateBitmap(result.Width, result.Height, result.GetConfig());
                    Canvas whiteBackgroundCanvas = new Canvas(whiteBackgroundBitmap);
                    // Draw a white rectangle covering the entire canvas
                    whiteBackgroundCanvas.DrawColor(Color.White);
                    // Draw the original bitmap onto the white canvas
                    whiteBackgroundCanvas.DrawBitmap(result, 0f, 0f, null);
                    // PNG is lossless, so the quality argument of 0 is ignored.
                    whiteBackgroundBitmap.Compress(Bitmap.CompressFormat.Png, 0, stream); //ignore_security_alert - By design
                    whiteBackgroundBitmap.Recycle();
                    whiteBackgroundCanvas.SetBitmap(null);
                    whiteBackgroundCanvas = null;
                    var data = stream.ToArray();
                    OnDismissed(data);
                }
                else
                {
                    OnDismissed(null);
                }
                Dismiss();
            };

            // A fresh dialog starts with OK disabled, and a recreated dialog takes the saved flag.
            bool confirmButtonEnabled = savedInstanceState == null ? false : savedInstanceState.GetBoolean(ConfirmButtonEnabledState);
            SetConfirmButtonEnabled(confirmButtonEnabled);

            // Set Clear event
            var clearButton = new AppCompatButton(Context);
            clearButton.Text = Strings.Clear;
            clearButton.LayoutParameters = buttonLayoutParams;
            clearButton.Click += (s, e) =>
            {
                _signatureView.Clear();
                // OK stays usable after Clear, and the SigData check then decides whether bytes or
                // null are reported.
                SetConfirmButtonEnabled(true);
            };

            _signatureView.Touch += (s, e) =>
            {
                // Leaving Handled false lets the pad's own touch handling draw the stroke. This
                // handler only reacts when the finger is lifted.
                var handled = false;
                if (e.Event.Action == MotionEventActions.Up)
                {
                    SetConfirmButtonEnabled(true);
                    _signatureView.TouchUp();
                    _signatureView.Invalidate();
                }
                e.Handled = handled;
            };

            // A retained pad may still sit in the previous dialog's layout, and a view can have
            // only one parent, so it is detached first.
            if (_signatureView.Parent != null)
            { ((LinearLayout)_signatureView.Parent).RemoveAllViews(); }
            signatureView.AddView(_signatureView, 0);

            signatureButtons.AddView(clearButton, 0);
            // Both buttons are inserted at index 0, so OK ends up ahead of Clear.
            signatureButtons.AddView(_confirmButton, 0);

            builder.SetView(view);
            var dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutBoolean(ConfirmButtonEnabledState, _confirmButton.Enabled);
        }

        private void SetConfirmButtonEnabled(bool enabled)
        {
            if (_confirmButton != null)
            {
                _confirmButton.Enabled = enabled;
                _confirmButton.Clickable = enabled;
                // A disabled OK button is dimmed to a quarter of full opacity.
                _confirmButton.Alpha = enabled ? 1.0f : 0.25f;
            }
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            DisposeImage();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            DisposeImage();
        }

        private void DisposeImage()
        {
            // Turning retention off lets UmaResultDialog.OnDismiss run the base dismissal on the
            // OnDismiss call that follows a cancel.
            RetainInstance = false;
            if (SignatureImage != null)
            {
                SignatureImage.Recycle();
                SignatureImage.Dispose();
                SignatureImage = null;
            }
            System.GC.Collect();
        }

        public override void OnDestroyView()
        {
            if (Dialog != null && RetainInstance)
                Dialog.SetDismissMessage(null);
            base.OnDestroyView();
        }
    }
}
