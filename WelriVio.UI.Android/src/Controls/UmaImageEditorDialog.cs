/*
 * Shows an image editor that fills a dialog and returns the edited image as the dialog's result.
 * OnCreateView builds the editor once, then OnViewCreated subscribes to its save event and loads
 * PickedFile, which must already be set, into it. PickedFile.Data holds either a byte array or an
 * Android Uri. Saving replaces Data with the edited bytes, passes PickedFile to OnDismissed and
 * closes the dialog.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;
using Syncfusion.SfImageEditor.Android;
using Android.Provider;
using Android.Graphics;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// This dialog is used for edit image.
    /// </summary>
    public class UmaImageEditorDialog : UmaResultDialog<PickedFile>
    {
        private SfImageEditor _editor;
        public PickedFile PickedFile { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.SetupDialog(Dialog, DialogFragment.StyleNoTitle);
            // An existing editor is reused when the view is created again.
            if (_editor == null)
            {
                _editor = new SfImageEditor(Context);
            }
            return _editor;
        }

        private void Editor_ImageSaving(object sender, ImageSavingEventArgs e)
        {
            // The save is cancelled, and its stream is taken into PickedFile instead.
            e.Cancel = true;
            //You can get the edited image stream in e.Stream.
            PickedFile.Data = (e.Stream as MemoryStream)?.ToArray();
            OnDismissed(PickedFile);
            Dismiss();

        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            if (_editor != null)
            {
                _editor.ImageSaving += Editor_ImageSaving;
                ReadFile();
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(DialogFragment.StyleNormal, Android.Resource.Style.ThemeNoTitleBar);
        }

        private void ReadFile()
        {
            // Any Data that is not a byte array is cast to a Uri and loaded through the
            // ContentResolver.
            if (PickedFile.Data.GetType() == typeof(byte[]))
            {
                _editor.Bitmap = ImageFromBytes((byte[])PickedFile.Data);
                return;
            }
            _editor.Bitmap = MediaStore.Images.Media.GetBitmap(Context.ContentResolver, (Android.Net.Uri)PickedFile.Data);
        }

        private Bitmap ImageFromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }
    }
}
