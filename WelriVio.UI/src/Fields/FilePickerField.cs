/*
 * Holds the file or files the user picked and keeps them in step with the field's bound Value.
 * Setting PickedFile writes Value either as the file itself or, when ValueType is ByteArray, as
 * the file's bytes. Setting PickedFiles writes a copy of the array. In the other direction,
 * OnValueChanged maps a Value coming from the source back into the private picked-file fields
 * without using their setters, then raises the notice for the property that matches ValueType.
 */
using WelriVio.UI.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.UI.Fields
{
    public class FilePickerField : Field
    {
        /// <summary>
        /// Entries have no dot; SetAllowVideoAndAudio trims dots from FileExtensions before
        /// matching them against these lists.
        /// </summary>
        public static readonly string[] ImageFileExtensions = new[] { "png", "jpg", "jpeg", "gif", "bmp", "tif", "mng" };

        public static readonly string[] VideoFileExtensions = new string[]
            {"wmv", "mov", "mp4", "flv", "vob", "avi", "mkv", "amv", "mpeg", "m4v", "3gp", "mxf", "mpv"};

        public static readonly string[] AudioFileExtensions = new[] { "mp3", "wma", "ogg", "mid", "aac", "wav" };

        public FilePickerField()
        {
            FieldType = "FilePickerField";
            EnsureValueBinding();
        }

        private FilePickerValueType _filePickerValueType;
        public FilePickerValueType ValueType
        {
            get => _filePickerValueType;
            set => SetProperty(ref _filePickerValueType, value);
        }

        private IFileService _fileService;
        public IFileService FileService
        {
            get => _fileService;
            set => SetProperty(ref _fileService, value);
        }

        private ImageOptions _imageOptions;
        public ImageOptions ImageOptions
        {
            get => _imageOptions;
            set => SetProperty(ref _imageOptions, value);
        }

        private PickedFile _pickedFile;
        public PickedFile PickedFile
        {
            get => _pickedFile;
            set
            {
                // Value is written only on a real change. In ByteArray mode the setter does not
                // wait for the read, so Value holds the bytes only once the read finishes.
                if (SetProperty(ref _pickedFile, value))
                {
                    if (ValueType == FilePickerValueType.ByteArray)
                        SetByteArrayValue();
                    else
                        Value = _pickedFile;
                }
            }
        }

        private PickedFile[] _pickedFiles;
        public PickedFile[] PickedFiles
        {
            get => _pickedFiles;
            set
            {
                if (SetProperty(ref _pickedFiles, value))
                {
                    // A copy is stored so later edits to the caller's array do not alter Value;
                    // null stays null.
                    Value = _pickedFiles?.ToArray();
                }
            }
        }

        /// <summary>
        /// Fills Value with the picked file's bytes, or with null when no file is picked. A
        /// MemoryStream is copied whole with ToArray. Any other stream is copied from its current
        /// position into a temporary MemoryStream. The source stream is disposed afterward.
        /// </summary>
        private async Task SetByteArrayValue()
        {
            if (_pickedFile == null)
            {
                Value = null;
                return;
            }

            using (Stream stream = await _pickedFile.ReadAsync())
            {
                if (stream is MemoryStream memoryStream)
                {
                    Value = memoryStream.ToArray();
                }
                else
                {
                    using (var copyOfStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(copyOfStream);
                        Value = copyOfStream.ToArray();
                    }
                }
            }
        }

        private bool _isPickingFile;
        public bool IsPickingFile
        {
            get => _isPickingFile;
            set => SetProperty(ref _isPickingFile, value);
        }

        protected override void OnValueChanged(Observables.ValueChangedSource source, object oldValue, object newValue)
        {
            base.OnValueChanged(source, oldValue, newValue);
            // Only values pushed in from the bound source are mapped back, and the fields are set
            // directly so the setters do not write Value again. A PickedFile or byte array
            // replaces the single file, with bytes wrapped as a new PickedFile with Data. An array
            // replaces the list. Anything else, including null, clears both.
            if (source == Observables.ValueChangedSource.Source)
            {
                object value = Value;
                PickedFile pickedFile = value as PickedFile;
                if (pickedFile != null)
                {
                    _pickedFile = pickedFile;
                }
                else
                {
                    byte[] length = value as byte[];
                    if (length != null)
                    {
                        _pickedFile = new PickedFile { Data = length };
                    }
                    else
                    {
                        PickedFile[] pickedFiles = value as PickedFile[];
                        if (pickedFiles != null)
                            _pickedFiles = pickedFiles;
                        else
                        {
                            _pickedFile = null;
                            _pickedFiles = null;
                        }
                    }
                }
                // Notifies whichever property is in use for the current ValueType.
                if (ValueType == FilePickerValueType.PickedFileArray)
                    OnPropertyChanged(nameof(PickedFiles));
                else
                    OnPropertyChanged(nameof(PickedFile));
            }
        }

        private string[] _fileExtensions;
        public string[] FileExtensions
        {
            get => _fileExtensions;
            set
            {
                SetProperty(ref _fileExtensions, value);
                OnPropertyChanged(nameof(FileExtensions));
            }
        }

        public bool IsImageField { get; set; }

        public bool AllowVideo { get; set; }

        public long MaxVideoBytes { get; set; }

        public bool AllowAudio { get; set; }

        public void SetAllowVideoAndAudio()
        {
            // Dots are trimmed and a null list gives an empty set; for example {".mp4", "png"}
            // becomes {"mp4", "png"}, and "mp4" makes AllowVideo true.
            var exts = new HashSet<string>(FileExtensions?.Select(x => x?.Trim('.')) ?? Enumerable.Empty<string>());
            AllowVideo = VideoFileExtensions.Any(x => exts.Contains(x));
        }
    }
}
