/*
 * Shows a file picker for a file selector taken from the element's content, and mirrors what the
 * user picked into a FileSelectorState kept in the page's view state under the selector's name.
 * Read-only mode and single or multiple picking come from the selector's checks each time data
 * changes. Picture, device-media and video size limits come from app parameters at load. After a
 * record loads, an optional init command runs in the background, and the accepted extensions are
 * then read back from the state. Each value change refreshes the state, adding GPS coordinates to
 * camera files, then runs an optional select command.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Services.Location;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Controls;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Elements.Selectors
{
    public class FileSelectorElement : ElementBase
    {
        protected override BindingType BindingPropertyType => BindingType.Reference;

        public FilePickerField Field { get; }
        /// <summary>
        /// Rebuilt whenever page data changes, so it always points at the current page's view state
        /// rather than a stale one.
        /// </summary>
        public FileSelectorState State { get; private set; }

        private readonly IExpressionRunner _expressionRunner;
        private readonly IMetadata _metadata;
        private readonly IFileService _fileService;
        private readonly IAppParameters _appParameters;
        private readonly ICommandExecutor _commandExecutor;

        /// <summary>
        /// Stays null when the selector has no name, and the state is then created with a null
        /// component name.
        /// </summary>
        private string _componentName;
        private CpiFileSelector _cpiFileSelector;

        protected override bool OnInitialize()
        {
            _cpiFileSelector = Content?.FileSelector;
            Label = Content?.FileSelector?.Label;

            if (!String.IsNullOrEmpty(Content?.FileSelector?.Name))
            {
                _componentName = Content.FileSelector.Name;
            }
            
            State = new FileSelectorState(PageData?.ViewState, _componentName);

            // Initialization succeeds only when the content carries a file selector definition.
            return _cpiFileSelector != null;
        }

        public FileSelectorElement(IMetadata metadata, IExpressionRunner expressionRunner, IFileService fileService, IAppParameters appParameters, ICommandExecutor commandExecutor)
        {
            _metadata = metadata;
            _expressionRunner = expressionRunner;
            _fileService = fileService;
            _appParameters = appParameters;
            _commandExecutor = commandExecutor;

            HasHeader = false;
            Field = new FilePickerField();
            Field.ShowLabel = false;
            Field.SizeHint = SizeHint.FullWidth;
            // Both handlers are attached once in the constructor for the lifetime of the element;
            // no code here detaches them.
            Field.ValueChanged += Field_ValueChanged;
            Field.PropertyChanged += Field_PropertyChanged;
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // As File Selector does not support "Document" type mime-types need to set the video and audio extensions
            if (e.PropertyName == "FileExtensions" && _appParameters.IsEnhancedMediaEnabled())
                Field.SetAllowVideoAndAudio();
        }

        protected override void OnPageDataChanged(PageData oldValue, PageData newValue)
        {
            // The state is replaced before the base call, so anything the base change triggers
            // already sees the state bound to the new view state.
            State = new FileSelectorState(newValue?.ViewState, _componentName);
            base.OnPageDataChanged(oldValue, newValue);
        }

        protected override void OnDataChanged()
        {
            UpdateField();
        }

        private void UpdateField()
        {
            if (_cpiFileSelector != null)
            {
                Field.Name = _cpiFileSelector.Label;
                // The offline check is preferred when present, and a missing check counts as
                // false, giving a single-file picker by default.
                Field.ValueType = RunCheck(_cpiFileSelector.OfflineMultiple ?? _cpiFileSelector.Multiple, false)
                    ? FilePickerValueType.PickedFileArray
                    : FilePickerValueType.PickedFile;
                // A missing enabled check yields false, which makes the field read-only.
                Field.IsReadOnly = !RunCheck(_cpiFileSelector.OfflineEnabled ?? _cpiFileSelector.Enabled, false);
            }
        }

        protected override bool OnLoad()
        {
            // Initializing image options with instance of default values else Deserializing to null here, hence set a default values.
            Field.ImageOptions = new ImageOptions(_appParameters.GetPictureMaxDimension(), _appParameters.GetPictureMaxBytes(), _appParameters.IsExistingDeviceMediaAllowed());

            Field.FileService = _fileService;

            // Set max bytes only when enhanced mode is enabled, so it doesn't break
            // existing behavior (e.g. videos being put as attachments, referenced in R&P as VideoFile)
            if (_appParameters.IsEnhancedMediaEnabled())
            {
                // A configured 0 means no limit was set, so 20000 MB is used instead; any other
                // value, for example 50, is converted from megabytes to bytes.
                Field.MaxVideoBytes = _appParameters.GetVideoMaxMb() != 0 ? Utils.ConvertMbToBytes(_appParameters.GetVideoMaxMb()) : Utils.ConvertMbToBytes(20000);
            }

            // Load succeeds only when the selector's Enabled expression is true for the current
            // view data, defaulting to false.
            return _expressionRunner.RunCheck(Content?.FileSelector?.Enabled, ViewData, false);
        }

        protected override void OnRecordLoaded()
        {
            base.OnRecordLoaded();
            UpdateState();

            // Extensions are fetched only when an init command exists and view data is available;
            // the work runs in the background so loading is not held up.
            if (_cpiFileSelector?.InitCommand != null && ViewData != null)
                ExecuteBackgroundTask(GetFileExtensions());
        }

        private async void Field_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            await UpdateState();

            if (_cpiFileSelector?.OnFileSelectCommand != null)
            {
                // The state is refreshed first so the select command reads the files just picked.
                ExecuteBackgroundCommand(_cpiFileSelector.OnFileSelectCommand);
            }
        }

        /// <summary>
        /// Builds one array from either the picked-file list or the single picked file, depending
        /// on the value type; an empty list counts the same as nothing picked.
        /// </summary>
        private async Task UpdateState()
        {
            PickedFile[] files = null;
            if (Field.ValueType == FilePickerValueType.PickedFileArray)
            {
                if (Field.PickedFiles?.Length > 0)
                {
                    files = Field.PickedFiles.ToArray();
                }
            }
            else if (Field.PickedFile != null)
            {
                files = new[] { Field.PickedFile };
            }

            if (files != null && files.Length > 0)
            {
                // Add the GPS location to files taken with the camera
                var location = await Resolver.Resolve<ILocationService>()
                    .GetGpsLocationAsync();
                foreach (var file in files)
                {
                    if (file.Source == FileSource.Camera && location != null)
                    {
                        file.Latitude = location.Latitude;
                        file.Longitude = location.Longitude;
                    }
                }

                // Two files named a.jpg and b.png give FileList "a.jpg,b.png", Count 2 and IsEmpty
                // false.
                var fileNames = files.Select(x => x.FileName).ToArray();
                State.FileList = string.Join(",", fileNames);
                State.PickedFiles = files;
                State.Count = files.Length;
                State.IsEmpty = false;
            }
            else
            {
                // With nothing picked, every state value is reset so expressions see an empty
                // selector.
                State.FileList = null;
                State.PickedFiles = null;
                State.Count = 0;
                State.IsEmpty = true;
            }
        }

        /// <summary>
        /// Runs the InitCommand and sets the accepted file extensions from the state.
        /// </summary>
        public async Task GetFileExtensions()
        {
            await _cpiFileSelector.InitCommand.TryRunAsync(ProjectionName, ViewData, _commandExecutor);
            // After the init command has run, a state value such as "jpg,png" becomes ["jpg",
            // "png"]; a null value leaves the field with no extension list.
            Field.FileExtensions = State.AcceptedExtensions?.Split(',');
        }
    }
}
