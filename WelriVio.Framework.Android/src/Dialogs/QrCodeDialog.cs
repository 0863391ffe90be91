/*
 * Shows a QR code bitmap in a non-cancelable dialog that reuses the Signature layout. OnCreateView
 * places a square, screen-sized ImageView in the signature area and adds Ok and Cancel buttons,
 * which report true or false. The bitmap is carried across recreation through the saved-instance
 * bundle and is recycled when either button closes the dialog.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using WelriVio.UI.Services;
using WelriVio.UI.Dialogs;
using AndroidX.AppCompat.Widget;
using WelriVio.Localization;
using Android.Views.InputMethods;
using Android.Widget;
using WelriVio.Utility;
using System;
using Android.Graphics;

namespace WelriVio.Framework.UI.Dialogs
{
    public class QrCodeDialog : UmaResultDialog<bool>
    {
        private Bitmap _qrCodeBitmap;

        private ImageView _qrCodeView;


        /// <summary>
        /// This property is set-only. If the view already exists, the image updates immediately;
        /// otherwise OnCreateView applies the stored bitmap later.
        /// </summary>
        public Bitmap QrCodeBitmap { set {
                _qrCodeBitmap = value;
                if (_qrCodeView is not null)
                {
                    _qrCodeView.SetImageBitmap(_qrCodeBitmap);
                }
            } }

        public QrCodeDialog()
        {
            Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // After recreation, the bitmap is read back from the "qrCode" entry written by
            // OnSaveInstanceState.
            if (savedInstanceState != null)
            {
                _qrCodeBitmap = savedInstanceState.GetParcelable("qrCode") as Bitmap;
            }

            View view = inflater.Inflate(Resource.Layout.Signature, container, false);
            LinearLayout signaturePad = view.FindViewById<LinearLayout>(Resource.Id.SignatureView);
            ViewGroup buttons = (ViewGroup)view.FindViewById<LinearLayout>(Resource.Id.SignatureButtons);

            // The square's side depends on orientation: height/1.75 in landscape, width/1.1 in
            // portrait. For example, a portrait width of 1080 gives round(981.8) = 982 px, and a
            // landscape height of 1080 gives 617 px.
            int imageSize;
            if (DeviceInfo.Orientation == WelriVio.Utility.Orientation.Landscape) {
                imageSize = (int)Math.Round(Resources.DisplayMetrics.HeightPixels / 1.75, 0);
            } else {
                imageSize = (int)Math.Round(Resources.DisplayMetrics.WidthPixels / 1.1, 0);
            }

            _qrCodeView = new ImageView(signaturePad.Context);
            var qrCodeLayout = new LinearLayout.LayoutParams(imageSize, imageSize);
            _qrCodeView.LayoutParameters = qrCodeLayout;
            _qrCodeView.SetImageBitmap(_qrCodeBitmap);

            AppCompatButton okButton = new AppCompatButton(Context);
            okButton.Text = Strings.Ok;
            // The result is reported first, then the dialog is dismissed, and only then is the
            // bitmap freed.
            okButton.Click += (s, e) => {
                OnDismissed(true);
                Dismiss();
                UnloadBitmap();
            };
            AppCompatButton cancelButton = new AppCompatButton(Context);
            cancelButton.Text = Strings.Cancel;
            cancelButton.Click += (s, e) => {
                OnDismissed(false);
                Dismiss();
                UnloadBitmap();
            };

            signaturePad.AddView(_qrCodeView);
            buttons.AddView(okButton);
            buttons.AddView(cancelButton);

            return view;
        }

        /// <summary>
        /// Saves the current bitmap under the key that OnCreateView reads back; after UnloadBitmap
        /// this is null.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutParcelable("qrCode", _qrCodeBitmap);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Recycles and disposes the native bitmap, then clears the field so a second call does
        /// nothing. A garbage collection is forced afterwards in every case.
        /// </summary>
        private void UnloadBitmap()
        {
            if (_qrCodeBitmap != null)
            {
                _qrCodeBitmap.Recycle();
                _qrCodeBitmap.Dispose();
                _qrCodeBitmap = null;
            }
            GC.Collect();
        }

    }
}
