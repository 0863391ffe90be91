/*
 * Drives a questionnaire answer made of pictures. It keeps a list of picture summaries and one
 * current picture row, which is either a fresh blank row in Adding state or the row of the
 * selected summary in Viewing state. Load fills the list from the question's stored pictures and
 * from the first picture of its existing answer, then selects the first entry. Selecting,
 * cancelling and saving all pass through InitializePicture, which swaps the watched row and resets
 * the change flags, while edits to the row or its description move the control into Editing.
 * Saving folds the current row into the list and starts a new blank one, and TryAcceptAnswer turns
 * the list into the question's answer data and checks the question's requirement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using Resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;
using Prism.Events;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriVio.UI.Summaries;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class PictureUserControlViewModel : EditingViewModel, IPictureUserControlViewModel, IQuestionBase
    {
        const string PICFILESTATE_UPLOADING = "Uploading";

        readonly IDataHandler _dataHandler;
        readonly IPictureHandler _pictureHandler;

        private ViewableCollection<PictureSummary> _previousPictures = new ViewableCollection<PictureSummary>();
        bool _isPopulating;
        bool _isExistingPictureLoading;
        EditingControlState _state;
        Visibility _answerVisibility;
        Visibility _folderVisibility;
        Visibility _controlVisible;
        SummaryDef _previousPictureDetail;
        PictureSummary _selectedPreviousPicture;
        MobileWorkOrderPictureRow _picture;
        PicData _selectedPictureData;
        byte[] _pictureOnDisplay;
        string _pictureRequiredWarning;
        string _descriptionRequiredWarning;
        private Visibility _descriptionWarningVisible = Visibility.Collapsed;
        private Visibility _isAddVisible = Visibility.Collapsed;
        private Visibility _isCancelVisible = Visibility.Collapsed;
        private Visibility _pictureListVisibility;
        private string _description;

        public QuestionItemViewModel QuestionItem { get; set; }
        public ICommand CameraView { get; private set; }
        public ICommand FolderView { get; private set; }
        public ICommand AddFileCommand { get; private set; }

        /// <summary>
        /// Tracks whether the current row is being added, viewed or edited; the setter raises the
        /// notification only when the value actually differs.
        /// </summary>
        public EditingControlState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(() => State);
                }
            }
        }

        public Visibility AnswerVisibility
        {
            get
            {
                return _answerVisibility;
            }
            set
            {
                SetProperty(ref _answerVisibility, value);
            }
        }

        public Visibility FolderVisibility
        {
            get
            {
                return _folderVisibility;
            }
            set
            {
                SetProperty(ref _folderVisibility, value);
            }
        }

        public Visibility ControlVisible
        {
            get
            {
                return _controlVisible;
            }
            set
            {
                SetProperty(ref _controlVisible, value);
            }
        }


        public SummaryDef PreviousPictureDetail
        {
            get
            {
                return _previousPictureDetail;
            }
            set
            {
                if (_previousPictureDetail == value)
                {
                    return;
                }
                SetProperty(ref _previousPictureDetail, value);
            }
        }

        public ViewableCollection<PictureSummary> PreviousPictures
        {
            get
            {
                return _previousPictures;
            }
            private set
            {
                if (_previousPictures != value)
                {
                    // SetProperty assigns the field and raises the change notification.
                    // UpdatePreviousPictures relies on this setter to swap the collection.
                    SetProperty(ref _previousPictures, value);
                }
            }
        }


        /// <summary>
        /// The summary of the selected previous answer..
        /// </summary>
        public PictureSummary SelectedPreviousPicture
        {
            get
            {
                return _selectedPreviousPicture;
            }
            // Selecting a summary immediately loads its row as the current picture, and a null
            // selection loads a fresh blank picture instead, so the current row always follows the
            // selection.
            set
            {
                if (_selectedPreviousPicture == value)
                {
                    return;
                }
                SetProperty(ref _selectedPreviousPicture, value);
                LoadSelectedPicture(_selectedPreviousPicture?.Picture);
            }
        }

        public MobileWorkOrderPictureRow Picture
        {
            get
            {
                return _picture;
            }
            // The early return applies only to a repeated non-null row, so assigning null always
            // reaches SetProperty; Clear relies on this to drop the current row.
            private set
            {
                if ((_picture == value) && (value != null))
                {
                    return;
                }
                SetProperty(ref _picture, value);
            }
        }

        public PicData SelectedPictureData
        {
            get
            {
                return _selectedPictureData;
            }
            set
            {
                SetProperty(ref _selectedPictureData, value);
            }
        }

        public byte[] PictureOnDisplay
        {
            get
            {
                return _pictureOnDisplay;
            }
            // The comparison is by array reference, so assigning a different array with identical
            // bytes still raises a notification.
            set
            {
                if (_pictureOnDisplay != value)
                {
                    SetProperty(ref _pictureOnDisplay, value);
                }
            }
        }


        public string PictureRequiredWarning
        {
            get
            {
                return _pictureRequiredWarning;
            }
            set
            {
                if (_pictureRequiredWarning != value)
                {
                    SetProperty(ref _pictureRequiredWarning, value);
                }
            }
        }

        public string DescriptionRequiredWarning
        {
            get
            {
                return _descriptionRequiredWarning;
            }
            // Visibility is recomputed on every assignment, even when the text is unchanged, so
            // the warning's visibility always matches its text.
            set
            {
                if (_descriptionRequiredWarning != value)
                {
                    SetProperty(ref _descriptionRequiredWarning, value);
                }

                DescriptionWarningVisible = string.IsNullOrEmpty(_descriptionRequiredWarning) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility DescriptionWarningVisible
        {
            get
            {
                return _descriptionWarningVisible;
            }
            set
            {
                if (_descriptionWarningVisible != value)
                {
                    SetProperty(ref _descriptionWarningVisible, value);
                }
            }
        }

        public Visibility IsAddVisible
        {
            get
            {
                return _isAddVisible;
            }
            set
            {
                if (_isAddVisible != value)
                {
                    SetProperty(ref _isAddVisible, value);
                }
            }
        }

        public Visibility IsCancelVisible
        {
            get
            {
                return _isCancelVisible;
            }
            set
            {
                if (_isCancelVisible != value)
                {
                    SetProperty(ref _isCancelVisible, value);
                }
            }
        }

        public Visibility PictureListVisibility
        {
            get
            {
                return _pictureListVisibility;
            }
            set
            {
                if (_pictureListVisibility != value)
                {
                    SetProperty(ref _pictureListVisibility, value);
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            // Null is stored as an empty string, so Description = null in Load and OnCancelChanges
            // leaves "" rather than null.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                if (_description != value)
                {
                    SetProperty(ref _description, value);
                    // Called after the value is stored, so the change is treated as an edit unless
                    // InitializePicture is currently loading a row.
                    SetDescriptionChanged();
                }
            }
        }

        /// <summary>
        /// The constructor ends by loading a blank picture, so a current row exists before Load or
        /// any command runs.
        /// </summary>
        public PictureUserControlViewModel(IEventAggregator eventAggregator, IDataHandler dataHandler, IPictureHandler pictureHandler)
            : base(eventAggregator)
        {
            _dataHandler = dataHandler;
            _pictureHandler = pictureHandler;

            FolderVisibility = Visibility.Collapsed;
            AnswerVisibility = Visibility.Visible;
            // The add command goes through CreateNewPicture, so it both clears any selection and
            // starts a blank row.
            AddFileCommand = Command.FromMethod(CreateNewPicture);

            LoadNewPicture();
        }

        /// <summary>
        /// Handles any property change on the current row, whichever property changed. The control
        /// enters Editing and shows the cancel button. The question-changed event is suppressed
        /// while Load is populating, so filling the list raises no question notification.
        /// </summary>
        private void Picture_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            State = EditingControlState.Editing;
            this.IsCancelVisible = Visibility.Visible;
            this.HasChanges = true;
            if (!_isPopulating)
            {
                EventAggregator.GetEvent<QuestionChangedEvent>().Publish(new QuestionChangedEventArgs("picture"));
            }
        }

        /// <summary>
        /// Skipped while _isExistingPictureLoading is set, so copying a stored row's description
        /// into Description during InitializePicture does not count as an edit.
        /// </summary>
        public void SetDescriptionChanged()
        {
            if (!_isExistingPictureLoading)
            {
                State = EditingControlState.Editing;
                this.IsCancelVisible = Visibility.Visible;
                this.HasChanges = true;
            }
        }
        /// <summary>
        /// Both branches end in LoadNewPicture: with no selection it is called directly, and
        /// otherwise clearing the selection routes through the setter and
        /// LoadSelectedPicture(null).
        /// </summary>
        private void CreateNewPicture()
        {
            if (SelectedPreviousPicture == null)
            {
                LoadNewPicture();
            }
            else
            {
                SelectedPreviousPicture = null;
            }
        }


        /// <summary>
        /// The display is cleared before the blank row is built, and the state is set to Adding
        /// before InitializePicture hides the cancel and add buttons.
        /// </summary>
        void LoadNewPicture()
        {
            PictureOnDisplay = null;
            MobileWorkOrderPictureRow picture = new MobileWorkOrderPictureRow();
            picture.SurveyAnswerId = 0;
            picture.WoState = "*"; 
            picture.CreatedDate = DateTime.Now;
            picture.Description = null;
            State = EditingControlState.Adding;
            InitializePicture(picture);
        }

        void LoadSelectedPicture(MobileWorkOrderPictureRow row)
        {
            if (row == null)
            {
                LoadNewPicture();
                return;
            }

            State = EditingControlState.Viewing;
            // The bytes come from the row's NativeImageData; anything that is not a byte array
            // leaves the display null.
            PictureOnDisplay = row.NativeImageData as byte[];
            InitializePicture(row);
        }

        /// <summary>
        /// Detaching the handler from the old row first keeps a previously shown row from still
        /// driving this control. The loading flag must enclose the Description assignment so that
        /// copying the row's text is not treated as an edit. HasChanges is reset afterwards because
        /// setting Description may have changed it.
        /// </summary>
        void InitializePicture(MobileWorkOrderPictureRow picture)
        {
            if (Picture != null)
            {
                Picture.PropertyChanged -= Picture_PropertyChanged;
            }

            _isExistingPictureLoading = true;
            Picture = picture;
            Description = picture.Description;
            HasChanges = false;
            IsCancelVisible = Visibility.Collapsed;

            // The add button only appears while an existing picture is selected, as the way back
            // to a blank new picture.
            IsAddVisible = SelectedPreviousPicture == null ? Visibility.Collapsed : Visibility.Visible;

            _isExistingPictureLoading = false;

            // The handler is attached only after the flags are reset, so the assignments above do
            // not fire Picture_PropertyChanged for this row.
            if (Picture != null)
            {
                Picture.PropertyChanged += Picture_PropertyChanged;
            }
        }

        /// <summary>
        /// Returns false when no question is attached, after clearing the selection. Otherwise the
        /// list holds the question's stored pictures, plus a placeholder for the answer's first
        /// picture when that picture is not already among them. For example, two stored rows and an
        /// answer whose first path matches neither give three entries, and the first stored row is
        /// selected.
        /// </summary>
        public bool Load()
        {
            // Set for the whole method so that property changes on rows during population are not
            // published as question changes.
            _isPopulating = true;
            PreviousPictures.Clear();
            // Setting Description here may mark the control as changed, but the InitializePicture
            // call reached at the end of Load resets HasChanges.
            Description = null;

            if (QuestionItem == null)
            {
                SelectedPreviousPicture = null;
                _isPopulating = false;
                return false;
            }

            if (QuestionItem.Pictures == null)
            {
                QuestionItem.Pictures = new List<MobileWorkOrderPictureRow>();
            }


            foreach (var picture in QuestionItem.Pictures)
            {
                var summary = new PictureSummary(picture);
                PreviousPictures.Add(summary);
            }

            var answer = QuestionItem.Answer;
            if (answer?.PictureData != null)
            {
                // Only the first PicData of an existing answer is considered here; any others in
                // the answer are not added to the list.
                var picData = answer.PictureData.FirstOrDefault();
                if (picData != null && !string.IsNullOrEmpty(picData.Filepath))
                {
                    // A match needs both the same file path and the same description; a picture
                    // with the same path but edited text gets its own placeholder.
                    var item = PreviousPictures.Where(x => x.Picture.FilePath == picData.Filepath &&
                        x.Description == picData.Description)
                        .FirstOrDefault();

                    if (item == null)
                    {
                        // It is not possible to inspect the picture file to get the file name at this point because
                        // it could be anywhere. It is on the mobile device working file location, but not yet transferred
                        // to the FSM server, and therefore there is no filename/direcoty structure there carrying the SeqNo on and of itself

                        PictureSummary form = new PictureSummary(new MobileWorkOrderPictureRow()
                        {
                            Description = picData.Description,
                            FilePath = picData.Filepath,
                            SeqNo = 0
                        });
                        // Started without awaiting, so Load goes on and may select another entry
                        // before the bytes arrive. The placeholder is added after this call, so it
                        // is selected only when the question had no stored pictures.
                        LoadPreviousPicture(picData, form);
                        PreviousPictures.Add(form);
                    }
                }
            }

            // The first entry is selected, or a new blank picture when the list is empty, because
            // the setter passes null to LoadSelectedPicture, or LoadNewPicture is called directly
            // when nothing was selected.
            var firstPicture = PreviousPictures.FirstOrDefault();
            if (firstPicture == null && SelectedPreviousPicture == null)
            {
                LoadNewPicture();
            }
            else
            {
                SelectedPreviousPicture = firstPicture;
            }

            _isPopulating = false;
            return true;
        }

        /// <summary>
        /// Fills the placeholder's image bytes once they are available. The display is updated only
        /// if the placeholder is still the selected entry, because the user may have moved on by
        /// then. When PicData already holds bytes, this runs to completion before the placeholder
        /// is added to the list, and the bytes are later shown from NativeImageData on selection.
        /// </summary>
        async void LoadPreviousPicture(PicData picData, PictureSummary form)
        {
            try
            {
                var pictureData = await LoadPictureDataAsync(picData);
                form.Picture.NativeImageData = pictureData;
                this.IsCancelVisible = Visibility.Visible;
                if (SelectedPreviousPicture == form)
                {
                    PictureOnDisplay = pictureData;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Prefers bytes already held in the PicData. Otherwise it reads the whole local file of
        /// the saved picture row through the picture handler. It returns null when there is no
        /// PicData, no saved row, no file, or when reading throws.
        /// </summary>
        async Task<byte[]> LoadPictureDataAsync(PicData row)
        {
            byte[] value = row?.ImageData;
            if (value == null)
            {
                var savedPictureRow = row?.SavedPictureRow;
                if (savedPictureRow != null)
                {
                    try
                    {
                        var localFile = await _pictureHandler.GetLocalFileForPictureAsync(savedPictureRow);
                        if ((localFile != null) && await localFile.ExistsAsync())
                        {
                            using (var stream = await localFile.OpenStreamAsync(LocalFileMode.Open, LocalFileAccess.Read))
                            {
                                var dataReader = new DataReader(stream.AsInputStream());
                                await dataReader.LoadAsync((uint)stream.Length);
                                {
                                    // The buffer is sized from the stream length, so the whole
                                    // file is returned as one array.
                                    var bytes = new byte[stream.Length];
                                    dataReader.ReadBytes(bytes);
                                    value = bytes;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignore and return null
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Reverts to the selected summary's stored bytes and description, or, with nothing
        /// selected, to a blank new picture; either way the picture-required warning is cleared.
        /// </summary>
        protected override void OnCancelChanges()
        {
            if (SelectedPreviousPicture != null)
            {
                PictureOnDisplay = SelectedPreviousPicture.Picture.NativeImageData as byte[];
                Description = SelectedPreviousPicture.Description;
                // InitializePicture runs after Description is restored, so HasChanges and the
                // cancel button end up reset despite the Description setter marking an edit.
                InitializePicture(SelectedPreviousPicture.Picture);
            }
            else
            {
                PictureOnDisplay = null;
                Description = null;
                CreateNewPicture();
            }
            PictureRequiredWarning = string.Empty;
        }

        async protected override Task OnSaveChangesAsync()
        {
            // There seems to be aan issue with the SelectedPictureTab changing without the correct
            // timing issue. This is a round about way of making corrections.

            await Task.Delay(10);

            // The selection is captured once, so both branches below work on the same summary even
            // if the selection changes during the method.
            var selectedPrevoiusPicture = SelectedPreviousPicture;

            // With no selection the current row is a new picture and is appended to the list with
            // its text and bytes; otherwise the selected summary takes the current row, bytes and
            // description.
            if (selectedPrevoiusPicture == null)
            {
                if (Picture != null)
                {
                    Picture.Description = Description;
                    PictureSummary form = new PictureSummary(Picture);
                    form.Picture.NativeImageData = PictureOnDisplay;
                    PreviousPictures.Add(form);
                }
            }
            else
            {
                selectedPrevoiusPicture.Picture = Picture;
                selectedPrevoiusPicture.Picture.NativeImageData = PictureOnDisplay;
                Picture.Description = Description;
                selectedPrevoiusPicture.Description = Description;
            }
            HasChanges = false;
            // After saving, the control always returns to a blank new picture, clearing the
            // selection.
            CreateNewPicture();
            UpdatePreviousPictures();
        }

        /// <summary>
        /// Replaces the list with a new collection holding the same summaries, so the setter raises
        /// a change notification and bound views rebuild. DeferRefresh is taken on the collection
        /// held before the swap, and Refresh is called on the new copy.
        /// </summary>
        void UpdatePreviousPictures()
        {
            using (PreviousPictures.DeferRefresh())
            {
                var copy = new ViewableCollection<PictureSummary>();
                foreach (var item in _previousPictures)
                {
                    copy.Add(item);
                }
                PreviousPictures = copy;
            }

            PreviousPictures.Refresh();
        }


        /// <summary>
        /// Saves pending edits first, unless the question was skipped, and returns false if saving
        /// fails. It then rebuilds the answer's picture data from every summary in the list.
        /// Validation passes when the question is optional or either the stored pictures or the new
        /// picture data is non-empty; a failed check shows a dialog only when prompt is true.
        /// </summary>
        async public Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true)
        {
            if (HasChanges && !skipped)
            {
                bool saved = await SaveChangesAsync();
                if (!saved)
                {
                    return false;
                }
            }

            if (QuestionItem.Answer == null)
            {
                QuestionItem.Answer = new AnswerData
                {
                    Answer = Resources.PicturesSelected
                };
            }

            var pics = new List<PicData>();
            foreach (var item in this.PreviousPictures)
            {
                PicData picData = new PicData(item.Picture.FilePath, item.Description);
                picData.ImageData = item.Picture.NativeImageData as byte[];
                // Duplicates are filtered with Contains and again with Distinct, both using
                // PicData's own equality.
                if ((picData != null) && (!pics.Contains(picData)))
                {
                    pics.Add(picData);
                }
            }

            QuestionItem.Answer.PictureData = pics.Distinct().ToArray();
            // The answer text is the count followed by the localised label; for example, two
            // distinct pictures give "2 " plus Resources.PicturesSelected.
            QuestionItem.Answer.Answer = pics.Distinct().Count() + " " + Resources.PicturesSelected;
            bool validated = QuestionItem.Question.IsOptional || QuestionItem.Pictures.Count() != 0 || QuestionItem.Answer.PictureData.Count() != 0;
            if (!validated && prompt)
            {
                await ShowDialog(Resources.YouMustAddAPicture);
            }
            return validated;
        }
        /// <summary>
        /// Adds one rule to the base validation: a description with no picture shown fails and sets
        /// the picture-required warning, and in every other case that warning is cleared.
        /// </summary>
        protected override bool OnValidate()
        {
            var validated = base.OnValidate();

            if (PictureOnDisplay == null && !string.IsNullOrEmpty(Description))
            {
                PictureRequiredWarning = Resources.YouMustSelectAPicture;
                validated = false;
            }
            else
            {
                PictureRequiredWarning = string.Empty;
            }

            return validated;
        }

        async Task<bool> ShowDialog(string warning)
        {
            // The dialog has the warning as its content and an empty title.
            MessageDialog messageDialog = new MessageDialog(warning, String.Empty);

            bool validated = true;
            await messageDialog.ShowAsync();
            return validated;
        }

        /// <summary>
        /// Clearing the selection loads a blank picture through the setter before the list is
        /// emptied. Picture is then set to null, so the next InitializePicture finds no current row
        /// to detach.
        /// </summary>
        public bool Clear()
        {
            if (QuestionItem != null)
            {
                QuestionItem.Answer = null;
            }

            if (SelectedPreviousPicture != null)
            {
                SelectedPreviousPicture = null;
            }

            if (PreviousPictures != null)
            {
                PreviousPictures.Clear();
            }

            Picture = null;
            return true;
        }
    }
}
