/*
 * Backs the picture step of a new work order: one editable picture row plus a list of pictures
 * already saved for it. Selecting a saved entry loads it into the editor. Save validates the
 * description and image bytes, wraps a cloned row in a new summary, replaces any entry with the
 * same SeqNo and publishes NewWorkOrderChangedEvent. Delete removes the matching entry and
 * publishes the same event. After Save, Delete, Add or Cancel the editor gets a fresh row whose
 * SeqNo is below every saved one, while the visibility properties switch the Add, Save/Cancel and
 * Delete buttons and _loading keeps loads from showing Save/Cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Prism.Events;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.NewWorkOrder
{
    public class NewWoPictureFormData : HideableFormData, INewWoPictureFormData
    {
        private const string NewWoPictureFormName = "NewWorkOrderPicture";   // Must be unique from workflow

        #region Properties

        // WO Line!
        private ActiveWorkOrderRow _mobileSeparateWorkOrderLine;
        public ICommand SaveCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ActiveWorkOrderRow MobileSeparateWorkOrderLine
        {
            get => _mobileSeparateWorkOrderLine;
            set
            {
                if (_mobileSeparateWorkOrderLine != value)
                {
                    SetProperty(ref _mobileSeparateWorkOrderLine, value, nameof(MobileSeparateWorkOrderLine));
                }
            }
        }

        /// <summary>
        /// Starts collapsed; Add appears only when a saved picture is selected.
        /// </summary>
        private Visibility _addVisible = Visibility.Collapsed;
        public Visibility AddVisible
        {
            get => _addVisible;
            set
            {
                if (_addVisible != value)
                {
                    SetProperty(ref _addVisible, value, nameof(AddVisible));
                }
            }
        }

        private Visibility _saveAndCancelVisible = Visibility.Collapsed;
        public Visibility SaveAndCancelVisible
        {
            get => _saveAndCancelVisible;
            set
            {
                if (_saveAndCancelVisible != value)
                {
                    SetProperty(ref _saveAndCancelVisible, value, nameof(SaveAndCancelVisible));
                }
            }
        }

        private Visibility _deleteVisible = Visibility.Collapsed;
        public Visibility DeleteVisible
        {
            get => _deleteVisible;
            set
            {
                if (_deleteVisible != value)
                {
                    SetProperty(ref _deleteVisible, value, nameof(DeleteVisible));
                }
            }
        }

        /// <summary>
        /// Only the command handlers and LoadPicture replace this row; the setter is private.
        /// </summary>
        private MobileWorkOrderPictureRow _picture = new MobileWorkOrderPictureRow();
        public MobileWorkOrderPictureRow Picture
        {
            get => _picture;
            private set
            {
                if (_picture != value)
                {
                    SetProperty(ref _picture, value, nameof(Picture));
                }
            }
        }

        /// <summary>
        /// Image bytes for the editor; Validate requires them. Save copies them into the saved
        /// row's NativeImageData and decodes its thumbnail from them. NewPicture sets them to null.
        /// </summary>
        private byte[] _pictureOnDisplay;
        public byte[] PictureOnDisplay
        {
            get => _pictureOnDisplay;
            set
            {
                if (_pictureOnDisplay != value)
                {
                    SetProperty(ref _pictureOnDisplay, value, nameof(PictureOnDisplay));
                }
            }
        }

        private Visibility _pictureListVisibility;
        public Visibility PictureListVisibility
        {
            get => _pictureListVisibility;
            set
            {
                if (_pictureListVisibility != value)
                {
                    SetProperty(ref _pictureListVisibility, value, nameof(PictureListVisibility));
                }
            }
        }

        private SummaryDef _previousPictureDetail;
        public SummaryDef PreviousPictureDetail
        {
            get => _previousPictureDetail;
            set
            {
                if (_previousPictureDetail != value)
                {
                    SetProperty(ref _previousPictureDetail, value, nameof(PreviousPictureDetail));
                }
            }
        }

        private PictureSummary _selectedPreviousPicture;
        public PictureSummary SelectedPreviousPicture
        {
            get => _selectedPreviousPicture;
            set
            {
                if (_selectedPreviousPicture != value)
                {
                    SetProperty(ref _selectedPreviousPicture, value, nameof(SelectedPreviousPicture));
                    // Delete follows the selection, so clearing it (as Add and Cancel do) hides
                    // Delete while the loaded Picture stays until those callers replace it.
                    DeleteVisible = _selectedPreviousPicture == null ? Visibility.Collapsed : Visibility.Visible;
                    if (_selectedPreviousPicture != null)
                    {
                        // Raised around LoadPicture so the PictureOnDisplay change it makes does
                        // not show Save/Cancel through PictureOnDisplay_Changed.
                        _loading = true;
                        LoadPicture(_selectedPreviousPicture.Picture);
                        AddVisible = Visibility.Visible;
                        SaveAndCancelVisible = Visibility.Collapsed;
                        _loading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Entries are matched by Picture.SeqNo when Save replaces and Delete removes one;
        /// NewPicture reads the lowest SeqNo here.
        /// </summary>
        private readonly ViewableCollection<PictureSummary> _previousPictures = new ViewableCollection<PictureSummary>();

        public ViewableCollection<PictureSummary> PreviousPictures => _previousPictures;

        private string _pictureRequiredWarning;
        public string PictureRequiredWarning
        {
            get => _pictureRequiredWarning;
            set
            {
                if (_pictureRequiredWarning != value)
                {
                    SetProperty(ref _pictureRequiredWarning, value, nameof(PictureRequiredWarning));
                }
            }
        }

        #endregion
        #region References

        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPictureSyncService _pictureSyncService;
        /// <summary>
        /// Read only by PictureOnDisplay_Changed; the Description and FilePath listeners filter on
        /// the change source instead.
        /// </summary>
        private bool _loading;  // To Indicate this form is loading its object fields

        #endregion
        #region Fields

        /// <summary>
        /// Kept from OnSetupForm so Validate can mark the field invalid and use its Name in the
        /// message.
        /// </summary>
        private Field _description;
        private Field _filePath;

        #endregion

        public NewWoPictureFormData(
            IEventAggregator eventAggregator,
            IDataHandler dataHandler,
            IUiController uiController,
            IRoamingProfile roamingProfile,
            IPictureSyncService pictureSyncService)
            : base(NewWoPictureFormName, roamingProfile)
        {
            // Held true through form setup so PictureOnDisplay_Changed ignores changes raised
            // while the form is built.
            _loading = true;
            _dataHandler = dataHandler;
            _uiController = uiController;
            _eventAggregator = eventAggregator;
            _pictureSyncService = pictureSyncService;

            AddCommand = Command.FromMethod(OnAddButton);
            SaveCommand = Command.FromMethod(OnSaveButton);
            CancelCommand = Command.FromMethod(OnCancelButton);
            DeleteCommand = Command.FromMethod(OnDeleteButton);

            SetupForm();

            PreviousPictureDetail = _uiController.GetSummaryDef(typeof(PictureSummary), null);

            _loading = false;
        }

        private void OnDeleteButton()
        {
            // Matches on SeqNo. A fresh row from NewPicture matches no saved entry, so deleting it
            // removes nothing and publishes no event but still resets the editor.
            var deletePicture = PreviousPictures.Where(a => a.Picture.SeqNo == Picture.SeqNo).FirstOrDefault();
            if (deletePicture != null)
            {
                PreviousPictures.Remove(deletePicture);
                _eventAggregator.GetEvent<NewWorkOrderChangedEvent>().Publish(new EventArgs());
            }
                      
            // NewPicture runs after the removal, so the new SeqNo comes from the remaining
            // entries.
            Picture = NewPicture();
            // Collapsed after NewPicture, because its reset of PictureOnDisplay can show
            // Save/Cancel through PictureOnDisplay_Changed.
            SaveAndCancelVisible = Visibility.Collapsed;
            AddVisible = Visibility.Collapsed;
            DeleteVisible = Visibility.Collapsed;
        }

        private void OnAddButton()
        {
            SelectedPreviousPicture = null;
            Picture = NewPicture();
            SaveAndCancelVisible = Visibility.Collapsed;
            AddVisible = Visibility.Collapsed;
        }

        private void OnSaveButton()
        {
            // Validate sets the field error and picture warning itself; nothing is saved or reset
            // on failure.
            if (!Validate())
            {
                return;
            }

            var pd = new PictureSummary(_dataHandler.CloneRow<MobileWorkOrderPictureRow>(Picture, true));
            // Not awaited, so the thumbnail lands on pd only when decoding finishes, possibly
            // after pd is in the list and UpdatePicturesThumbnail has started.
            UpdateThumbnail(pd, PictureOnDisplay);
            // Editing a selected entry keeps its SeqNo, so the old entry is removed and the list
            // holds one entry per SeqNo.
            var existingWOPicture = PreviousPictures.Where(a => a.Picture.SeqNo == pd.Picture.SeqNo).FirstOrDefault();
            if (existingWOPicture != null)
            {
                PreviousPictures.Remove(existingWOPicture);
            }

            // Set from the displayed bytes before NewPicture clears PictureOnDisplay.
            pd.Picture.NativeImageData = PictureOnDisplay;
            PreviousPictures.Add(pd);

            _eventAggregator.GetEvent<NewWorkOrderChangedEvent>().Publish(new EventArgs());
            Picture = NewPicture();
            SaveAndCancelVisible = Visibility.Collapsed;
            AddVisible = Visibility.Collapsed;

            // Fills thumbnails still missing by loading them from the Pictures library via
            // FilePath; not awaited.
            UpdatePicturesThumbnail();
        }
        /// <summary>
        /// Writes the bytes into an in-memory stream and decodes them into a BitmapImage 100 pixels
        /// wide; with only the width set, the height keeps the aspect ratio. Being async void,
        /// callers cannot await it.
        /// </summary>
        async private void UpdateThumbnail(PictureSummary pd, byte[] data)
        {
            using (var stream = new InMemoryRandomAccessStream())
            {
                using (var writer = new DataWriter(stream.GetOutputStreamAt(0)))
                {
                    writer.WriteBytes(data);
                    // Commits the written bytes to the stream before the image reads from it.
                    await writer.StoreAsync();
                }

                var image = new BitmapImage();
                image.DecodePixelWidth = 100;
                await image.SetSourceAsync(stream);
                pd.FileThumnail = image;
            }
        }
        private void OnCancelButton()
        {
            // Unlike Add, Cancel also clears the picture-required warning.
            PictureRequiredWarning = String.Empty;
            SelectedPreviousPicture = null;
            Picture = NewPicture();
            SaveAndCancelVisible = Visibility.Collapsed;
            AddVisible = Visibility.Collapsed;
        }

        private void ResetPictureFile()
        {
            PictureOnDisplay = null;
        }

        private MobileWorkOrderPictureRow NewPicture()
        {
            // Every caller that takes a new row also gets an empty image.
            ResetPictureFile();

            var result = new MobileWorkOrderPictureRow()
            {
                NativeImageData = null
            };

            // Ascending order then FirstOrDefault gives the lowest SeqNo, or 0 for an empty list.
            // Example: empty list gives -1; entries -1 and -2 give -3.
            var lastSeQNo = PreviousPictures.OrderBy(a => a.Picture.SeqNo).Select(x=>x.Picture.SeqNo).FirstOrDefault();
            result.SeqNo = lastSeQNo - 1; // Set -ve Seq No So it can processed 1st in the server
            
            return result;
        }

        /// <summary>
        /// Sets up the actual form, with expected contents
        /// </summary>
        /// <returns></returns>
        protected override Form OnSetupForm()
        {
            // Create form with same name as self
            var builder = _uiController.CreateFormBuilder<NewWoPictureFormData>(this, NewWoPictureFormName);

            // Add final components to form
            builder.AddRowFields<MobileWorkOrderPictureRow>(x => x.Picture, true);

            // FilePath stays in the row and layout but is hidden and read-only on screen.
            _filePath = builder.GetField(builder.Path((NewWoPictureFormData x) => x.Picture.FilePath));
            _filePath.IsVisible = false;
            _filePath.IsReadOnly = true;

            _description = builder.GetField(builder.Path((NewWoPictureFormData x) => x.Picture.Description));
            // Marks the field required; Validate still checks Description and sets the error
            // message itself.
            _description.IsRequired = true;
            builder.SetLayout(new[]
            {
                new[] {builder.Path((NewWoPictureFormData x) => x.Picture.FilePath)},
                new[] {builder.Path((NewWoPictureFormData x) => x.Picture.Description)},
            });

            // Description shows Save/Cancel only for Observer-sourced changes, FilePath only for
            // Source-sourced ones, and PictureOnDisplay for any change while _loading is false.
            builder.AddValueChangeListener(builder.Path((NewWoPictureFormData x) => x.Picture.Description), Description_Changed);
            builder.AddValueChangeListener(builder.Path((NewWoPictureFormData x) => x.PictureOnDisplay), PictureOnDisplay_Changed);
            builder.AddValueChangeListener(builder.Path((NewWoPictureFormData x) => x.Picture.FilePath), FilePath_Changed);

            // Return finished form -should be all set
            return builder.Form;
        }
        private void PictureOnDisplay_Changed(object sender, ValueChangedEventArgs e)
        {
            if (_loading) return;

            SaveAndCancelVisible = Visibility.Visible;
        }
        private void FilePath_Changed(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Source)
            {
                // This will now show Save and Cancel only when data is actually changed
                SaveAndCancelVisible = Visibility.Visible;
            }
        }

        private void Description_Changed(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                // This will now show Save and Cancel only when data is actually changed
                SaveAndCancelVisible = Visibility.Visible;
            }
        }

        #region Load/Save
        
        private void LoadPicture(MobileWorkOrderPictureRow picture)
        {
            // Errors from the previous row are cleared before the selected one is shown.
            Form.ClearValidation();
            Picture = _dataHandler.CloneRow<MobileWorkOrderPictureRow>(picture, true);
            // NativeImageData is copied from the source after cloning; PictureOnDisplay takes it
            // only if it is a byte array, otherwise the display becomes null.
            Picture.NativeImageData = picture.NativeImageData;
            
            PictureOnDisplay = picture.NativeImageData as byte[];
        }
        #endregion
        #region Validation

        /// <summary>
        /// Both checks always run, so a missing description and a missing image are reported
        /// together; true only when Description is non-empty and PictureOnDisplay is non-null.
        /// </summary>
        public bool Validate()
        {
            PictureRequiredWarning = String.Empty;
            Form.ClearValidation();
            bool result = true;

            if (string.IsNullOrEmpty(Picture.Description))
            {
                Form.SetFieldInvalid(_description, String.Format(Resources.FieldIsRequired, _description.Name));
                result = false;
            }

            // Check that a picture was provided
            if (PictureOnDisplay == null)
            {
                PictureRequiredWarning = Resources.PictureRequired;
                result = false;
            }

            return result;
        }
        #endregion
        #region Thumnails
        /// <summary>
        /// Walks the list by index, awaiting each missing thumbnail in turn; an exception thrown
        /// here ends the loop and later entries keep no thumbnail.
        /// </summary>
        async private void UpdatePicturesThumbnail()
        {
            try
            {
                for (int i = 0; i < PreviousPictures.Count; i++)
                {
                    // Entries already given a thumbnail, such as by UpdateThumbnail, are skipped.
                    if (PreviousPictures[i].FileThumnail == null)
                    {
                        PreviousPictures[i].FileThumnail = await GetPictureIconAsync(PreviousPictures[i].Picture);
                    }
                }
            }
            catch (Exception e)
            {
                var msg = e.Message;
            }
        }

        /// <summary>
        /// Creates a bitmap image from a StorageFile.  To make the thumbnail.
        /// </summary>
        /// <param name="pictureRow"></param>
        /// <returns></returns>
        async private Task<BitmapImage> GetPictureIconAsync(MobileWorkOrderPictureRow pictureRow)
        {
            // Returns null for a null row, an empty FilePath or any failure to find or read the
            // file, leaving the entry without a thumbnail.
            if (pictureRow == null)
            {
                return null;
            }

            try
            {
                StorageFile file = null;

                if (!string.IsNullOrEmpty(pictureRow.FilePath))
                {
                    // FilePath is resolved relative to the Pictures library.
                    file = await KnownFolders.PicturesLibrary.GetFileAsync(pictureRow.FilePath);
                }

                if (file == null) return null;

                var thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem);
                var result = new BitmapImage();
                result.SetSource(thumbnail);
                return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        #endregion
    }
}
