using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WelriVio.UI.Services;

namespace WelriVio.Framework.Data 
{
    /// <summary>
    /// Wrapper for managing shared view state for a FileSelector.
    /// </summary>
    public sealed class FileSelectorState
    {
        private readonly ViewState _viewState;
        private readonly string _fileSelectorName;

        /// <summary>
        /// A null view state gives a private store that no other control shares; a null name uses
        /// the shared "UploadQueue" key prefix.
        /// </summary>
        public FileSelectorState(ViewState viewState, string fileSelectorName)
        {
            _viewState = viewState ?? new ViewState();
            _fileSelectorName = fileSelectorName ?? "UploadQueue";
        }

        /// <summary>
        /// The name of the file currently being uploaded. Null if no file is being uploaded. This is state that is shared between all FileSelector controls with the same name.
        /// </summary>
        public string UploadingFile
        {
            get
            {
                // A missing key and a stored value that is not a string both read as null.
                if (!_viewState.TryGetValue(StateName("uploadingFile"), out var value))
                {
                    return null;
                }

                return value as string;
            }
            // Every FileSelectorState with the same name and the same ViewState reads and writes
            // this same key.
            set => _viewState.Assign(StateName("uploadingFile"), value);
        }

        /// <summary>
        /// The files you have picked. Can be null.
        /// </summary>
        public IEnumerable<PickedFile> PickedFiles
        {
            get
            {
                // The key keeps the "$" prefix, so it differs from the names the other properties
                // use.
                if (!_viewState.TryGetValue(StateName("$PickedFiles"), out var value))
                {
                    return null;
                }

                return value as IEnumerable<PickedFile>;
            }
            set => _viewState.Assign(StateName("$PickedFiles"), value);
        }

        /// <summary>
        /// The number of files you have picked, naming reserved for forms, do not use.
        /// </summary>
        public long? Count
        {
            get
            {
                // A missing key gives value null. Any value that TryConvertToType cannot turn into
                // an Integer reads as null.
                _viewState.TryGetValue(StateName("count"), out var value);
                if (WelriVio.Metadata.MetadataExtensions.TryConvertToType(WelriVio.Metadata.Cpi.CpiDataType.Integer, value, out var conv))
                {
                    return (long)conv;
                }

                return null;
            }
            set => _viewState.Assign(StateName("count"), value);
        }

        /// <summary>
        /// True if the list of selected files to the FileSelector is empty, naming reserved for forms, do not use.
        /// </summary>
        public bool? IsEmpty
        {
            get
            {
                _viewState.TryGetValue(StateName("isEmpty"), out var value);
                // A missing or unconvertible value reads as null, not false.
                if (WelriVio.Metadata.MetadataExtensions.TryConvertToType(WelriVio.Metadata.Cpi.CpiDataType.Boolean, value, out var conv))
                {
                    return (bool)conv;
                }

                return null;
            }
            set => _viewState.Assign(StateName("isEmpty"), value);
        }

        /// <summary>
        /// A newline separated list of valid file names meeting file type requirements. Naming reserved for forms, do not use.
        /// </summary>
        public string FileList
        {
            get
            {
                _viewState.TryGetValue(StateName("fileList"), out var value);
                return value as string;
            }
            set => _viewState.Assign(StateName("fileList"), value);
        }

        /// <summary>
        /// A newline separated list of invalid file names that do not meet file type requirements. Naming reserved for forms, do not use.
        /// </summary>
        public string InvalidFileList
        {
            get
            {
                _viewState.TryGetValue(StateName("invalidFileList"), out var value);
                return value as string;
            }
            set => _viewState.Assign(StateName("invalidFileList"), value);
        }
        
        /// <summary>
        /// A comma separated list of valid file type extensions (e.g. .csv,.txt,...). Naming reserved for forms, do not use.
        /// </summary>
        public string AcceptedExtensions
        {
            get
            {
                _viewState.TryGetValue(StateName("acceptedExtensions"), out var value);
                return value as string;
            }
            set => _viewState.Assign(StateName("acceptedExtensions"), value);
        }

        /// <summary>
        /// Key format: "viewstate.&lt;selector name&gt;.&lt;name&gt;"; e.g. selector "Docs" and
        /// "count" give "viewstate.Docs.count". With no argument, the caller's member name is used.
        /// </summary>
        public string StateName([CallerMemberName]string propertyName = null)
        {
            return "viewstate." + _fileSelectorName + "." + propertyName;
        }
    }
}
