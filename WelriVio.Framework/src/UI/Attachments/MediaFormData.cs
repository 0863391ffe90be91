/*
 * Backs a form that either shows one existing picture of a record or adds a new one, depending on
 * whether the navigation parameter carries a media row id. Load finds the media item through the
 * media handler and shows its local file when that file exists. Saving in add mode creates the
 * media item, and the library when needed, queues the item for upload, commits the rows, copies
 * the picked picture into the item's local file, and publishes a data-changed event. Cancelling
 * reloads from the same parameter, discarding any edits.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// The details of one picture of a record: its name, description and file. Without a picture
    /// it adds one: the picked picture becomes a new item of the record's media library, which the
    /// media sync uploads.
    /// </summary>
    public sealed class MediaFormData : FormData
    {
        private readonly IMediaHandler _mediaHandler;
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigator _navigator;
        private MediaNavParam _navParam;
        private MediaInfo _media;
        private string _formTitleText;

        public TextField NameField { get; } = new TextField { Id = "Name", Name = Properties.Resources.AttachmentTitle };
        public TextField DescriptionField { get; } = new TextField { Id = "Description", Name = Properties.Resources.AttachmentDescription };
        public MediaPickerField PictureField { get; } = new MediaPickerField { Id = "Picture", Name = Strings.Image };
        public bool NavigateBackOnSave { get; set; }
        public bool NavigateBackOnCancel { get; set; }
        public bool NavigateBackOnDelete { get; set; }
        /// <summary>
        /// False until Load has received a non-null parameter; add mode means a parameter without a
        /// media row id.
        /// </summary>
        public bool IsNew => _navParam != null && _navParam.MediaRowId == null;

        public string FormTitleText
        {
            get => _formTitleText;
            private set => SetProperty(ref _formTitleText, value);
        }

        public MediaFormData(IMetadata metadata, IFileService fileService, IAppParameters appParameters, IMediaHandler mediaHandler, IToastService toastService,
            INavigator navigator, IEventAggregator eventAggregator)
        {
            _mediaHandler = mediaHandler;
            _eventAggregator = eventAggregator;
            _navigator = navigator;
            PictureField.FileService = fileService;
            // The picker is limited by the app parameters for maximum dimension and maximum bytes,
            // and for whether pictures already on the device may be chosen.
            PictureField.ImageOptions = new ImageOptions(appParameters.GetPictureMaxDimension(), appParameters.GetPictureMaxBytes(), appParameters.IsExistingDeviceMediaAllowed());
            SetupForm();
            NameField.ValueChanged += (s, e) => HasChanges = IsNew;
            DescriptionField.ValueChanged += (s, e) => HasChanges = IsNew;
            PictureField.ValueChanged += (s, e) => HasChanges = IsNew;
        }

        protected override Form OnSetupForm()
        {
            var form = new Form();
            form.AllFields.Add(NameField);
            form.AllFields.Add(DescriptionField);
            form.AllFields.Add(PictureField);
            return form;
        }

        public async Task Load(MediaNavParam navParam)
        {
            _navParam = navParam;
            _media = null;
            // Cleared first so that a picture from an earlier Load does not stay visible when the
            // new item has no local file.
            PictureField.PickedFile = null;
            if (navParam?.MediaRowId != null)
            {
                var media = await _mediaHandler.GetMediaAsync(navParam.EntityName, navParam.KeyRef);
                _media = media.FirstOrDefault(x => x.MediaItem?.RowId == navParam.MediaRowId.Value);
                if (_media != null)
                {
                    var localFile = await _mediaHandler.GetLocalFileForMediaAsync(_media.MediaItem);
                    // An item whose file has not been downloaded yet shows no picture; the field
                    // is left empty.
                    if (await localFile.ExistsAsync())
                    {
                        // The picked file's name falls back to the item's Name when MediaFile is
                        // null.
                        PictureField.PickedFile = new PickedFile { Data = localFile, FileName = _media.MediaItem.MediaFile ?? _media.MediaItem.Name };
                    }
                }
            }

            NameField.Value = _media?.MediaItem?.Name;
            DescriptionField.Value = _media?.MediaItem?.Description;
            // Existing pictures cannot be edited here; every field becomes read-only and the
            // picture is required only when adding.
            NameField.IsReadOnly = !IsNew;
            DescriptionField.IsReadOnly = !IsNew;
            PictureField.IsReadOnly = !IsNew;
            PictureField.IsRequired = IsNew;
            FormTitleText = IsNew ? Strings.AddNew : _media?.MediaItem?.Name;
            // Reset after the field values are assigned, because those assignments fire the
            // ValueChanged handlers that set HasChanges.
            HasChanges = false;
        }

        protected override async Task OnSaveChangesAsync()
        {
            if (!IsNew)
            {
                return;
            }

            var picked = PictureField.PickedFile ?? throw new InvalidOperationException("No picture was picked");
            var ctx = Resolver.Resolve<WelriVio.AppData.Model.IDataContextProvider>().CreateDataContext();
            // Without a picked file name, a name is generated: a GUID in N format, which is 32 hex
            // digits, followed by .jpg.
            var fileName = picked.FileName ?? Guid.NewGuid().ToString("N") + ".jpg";
            // An empty name field falls back to the file name; the picked coordinates are passed
            // on with the picture.
            MediaHandler.CreateAndConnectMedia(ctx, _navParam.EntityName, _navParam.KeyRef, (NameField.Value as string) ?? fileName,
                DescriptionField.Value as string, fileName, picked.Latitude, picked.Longitude,
                out var library, out var item, out _, out var libraryCreated);
            // Marked for upload before the commit, so the item is stored with the queued status.
            item.AttachmentStatus = AttachmentStatus.UploadQueued;
            ctx.SubmitChanges(true);
            var changeSet = new DataChangeSet();
            // The library goes into the change set only when this save created it; an existing
            // library was not changed here.
            if (libraryCreated)
            {
                changeSet.AddRow(ctx.Model, library);
            }

            changeSet.AddRow(ctx.Model, item);

            // The local path is requested after the commit, from the stored item.
            var localFile = await _mediaHandler.GetLocalFileForMediaAsync(item);
            using (var source = await picked.ReadAsync())
            using (var target = await localFile.OpenStreamAsync(LocalFileMode.Create, LocalFileAccess.ReadWrite))
            {
                await source.CopyToAsync(target);
            }

            _eventAggregator?.GetEvent<DataChangedEvent>().Publish(new DataChangedEventArgs(changeSet, nameof(MediaFormData)));
            if (NavigateBackOnSave)
            {
                await _navigator.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Reloading from the stored parameter restores the loaded values and resets HasChanges.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await Load(_navParam);
            if (NavigateBackOnCancel)
            {
                await _navigator.NavigateBackAsync();
            }
        }
    }
}
