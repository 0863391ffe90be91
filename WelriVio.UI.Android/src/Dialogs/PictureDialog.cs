/*
 * Shows a bitmap full screen in a zoomable view on a black background and frees the bitmap when
 * the user cancels. The bitmap isn't put in the Bundle. Instead a static field carries it from
 * OnSaveInstanceState to the next OnCreateView in the same process.
 */
namespace WelriVio.UI.Dialogs
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using ImageViews.Photo;
    using System;

    public class PictureDialog : UmaResultDialog<bool>
    {
        private Bitmap _image;
        private PhotoView _photoView;

        // Holds the bitmap across recreation within the same process, outside the saved state.
        private static Bitmap _savedImage;

        public Bitmap Image
        {
            // Setting the image before the view exists only stores it, and OnCreateView shows it
            // later.
            set
            {
                _image = value;
                if (_photoView != null)
                {
                    _photoView.SetImageBitmap(_image);
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            SetupDialog(Dialog, 1);

            if (savedInstanceState != null)
            {
                // The bitmap is kept in a static field rather than the saved state so it survives
                // recreation.
                _image = _savedImage;
                // Clearing the static field after reading it keeps a later recreation from picking
                // up a bitmap this instance now owns.
                _savedImage = null;
            }

            // An existing PhotoView is reused as the dialog's content. MaximumScale lets the user
            // zoom in up to 25 times.
            if (_photoView == null)
            {
                _photoView = new PhotoView(Context)
                {
                    LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                    Zoomable = true,
                    DrawingCacheBackgroundColor = Color.Black,
                    MaximumScale = 25
                };
                _photoView.SetBackgroundColor(Color.Black);
                _photoView.SetScaleType(ImageView.ScaleType.CenterInside);
                _photoView.SetImageBitmap(_image);
            }

            Cancelable = true;

            return _photoView;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetStyle(StyleNormal, Android.Resource.Style.ThemeBlackNoTitleBarFullscreen);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            _savedImage = _image;
            base.OnSaveInstanceState(outState);
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            if (_image != null)
            {
                // Dropping the static reference stops a recreated dialog from receiving a recycled
                // bitmap.
                if (_savedImage == _image)
                {
                    _savedImage = null;
                }

                // Recycle frees the pixel memory first, and then Dispose releases the managed
                // wrapper.
                _image.Recycle();
                _image.Dispose();
                _image = null;
            }

            System.GC.Collect();
        }
    }
}
