/*
 * Shows the file or files picked for a file picker field, with a Select button and a Clear button,
 * and writes each change back to the field. A pick goes from the button through PickFileAsync,
 * which opens the system picker and reads the chosen content into memory, then to OnFilePicked.
 * MultiFilePickerControlView overrides the pick, clear and text members to keep a growing array in
 * PickedFiles instead of the single PickedFile. Every change ends in UpdateText, so the label
 * always shows the field's current value.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// The file of a file picker field, with a button that picks one from the device's files and
    /// one that clears it.
    /// </summary>
    internal class FilePickerControlView : LinearLayout
    {
        /// <summary>
        /// Label showing the picked name, or the None string when Text is null.
        /// </summary>
        private readonly TextView _fileName;

        public FilePickerControlView(Context context, FilePickerField field) : base(context)
        {
            Field = field;
            Orientation = Android.Widget.Orientation.Horizontal;
            _fileName = new TextView(context);
            // Width 0 with weight 1 lets the label take all the width the two buttons leave.
            AddView(_fileName, new LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1));
            var pickButton = new Button(context) { Text = Localization.Strings.Select };
            pickButton.Click += async (sender, args) =>
            {
                // A null result means the picker was cancelled or could not open, so the field
                // keeps its value.
                var file = await PickFileAsync(context);
                if (file != null)
                    OnFilePicked(file);
            };
            AddView(pickButton);
            var clearButton = new Button(context) { Text = Localization.Strings.Clear };
            clearButton.Click += (sender, args) => OnCleared();
            AddView(clearButton);
            // Shows any value the field already holds when the view is built.
            UpdateText();
        }

        protected FilePickerField Field { get; }

        protected virtual void OnFilePicked(PickedFile file)
        {
            Field.PickedFile = file;
            UpdateText();
        }

        protected virtual void OnCleared()
        {
            Field.PickedFile = null;
            UpdateText();
        }

        /// <summary>
        /// Null when no file is picked; UpdateText then shows the None string.
        /// </summary>
        protected virtual string Text => Field.PickedFile?.FileName;

        protected void UpdateText()
        {
            _fileName.Text = Text ?? Localization.Strings.None;
        }

        /// <summary>
        /// Lets the user choose a file with the device's file picker; null when none was chosen.
        /// </summary>
        internal static async System.Threading.Tasks.Task<PickedFile> PickFileAsync(Context context)
        {
            // Only an UmaActivity offers StartActivityForResultAsync, so with no such current
            // activity no picker is shown.
            if (!(context.GetCurrentActivity() is UmaActivity activity))
                return null;
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            var result = await activity.StartActivityForResultAsync(intent);
            // A cancelled picker or a result with no data both end here as a null uri.
            var uri = result.ResultCode == Result.Ok ? result.Data?.Data : null;
            if (uri == null)
                return null;
            // The whole content is read into memory, so PickedFile.Data holds every byte of the
            // file.
            using (var input = activity.ContentResolver.OpenInputStream(uri))
            using (var bytes = new MemoryStream())
            {
                await input.CopyToAsync(bytes);
                // The name is the URI's last path segment.
                return new PickedFile { Data = bytes.ToArray(), FileName = uri.LastPathSegment };
            }
        }
    }

    /// <summary>
    /// The files of a file picker field that takes several; each pick adds one.
    /// </summary>
    internal class MultiFilePickerControlView : FilePickerControlView
    {
        public MultiFilePickerControlView(Context context, FilePickerField field) : base(context, field)
        {
        }

        protected override void OnFilePicked(PickedFile file)
        {
            // Copies the current files, or an empty array when there are none, and appends the new
            // one: [a.pdf] plus b.png gives [a.pdf, b.png].
            var files = new System.Collections.Generic.List<PickedFile>(Field.PickedFiles ?? new PickedFile[0]) { file };
            Field.PickedFiles = files.ToArray();
            UpdateText();
        }

        protected override void OnCleared()
        {
            Field.PickedFiles = null;
            UpdateText();
        }

        /// <summary>
        /// Joins the names with ", ", so two files show as "a.pdf, b.png"; a null or empty array
        /// gives null and the None string.
        /// </summary>
        protected override string Text => Field.PickedFiles?.Length > 0 ? string.Join(", ", System.Linq.Enumerable.Select(Field.PickedFiles, f => f.FileName)) : null;
    }
}
