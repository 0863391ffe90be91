/*
 * Reads a QR code with the device camera inside a wizard step and exposes the decoded text and the
 * decoded frame for binding. Navigating to the step starts a loop that photographs to a temporary
 * file and decodes it with ZXing. The loop ends once a code is read or the shared `_bExit` flag is
 * set; with no camera, a packaged image is decoded instead. `_bExit` is set by the wizard-close
 * path and by a successful read. Navigating away stops the preview, disposes the capture objects
 * and clears the result, so a later visit starts a fresh scan.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails;
using Prism.Events;
using ZXing;
using Properties = Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class UnplannedIncomingStockFromMobileWarehouseDialogItemViewModel : StockMoveViewModel, IWizardStep, IWizardNavigationAware
    {
        /// <summary>
        /// Decoded barcode, null until a frame decodes; together with `_bExit` it decides when the
        /// capture loop stops.
        /// </summary>
        private Result _result;
        /// <summary>
        /// Checked between capture passes; set by `OnCancelChangesAsync` and after a successful
        /// read, and cleared when a new scan starts.
        /// </summary>
        private bool _bExit = false;

        /// <summary>
        /// Bitmap bound for display; replaced only by a frame that decoded or by the static
        /// fallback image.
        /// </summary>
        private WriteableBitmap _writeableQRCodeBitmap;
        public WriteableBitmap WriteableQRCodeBitmap
        {
            get { return _writeableQRCodeBitmap; }
            set
            {
                // Bindable setters like this one raise change notification only when the value
                // actually differs.
                if (value == _writeableQRCodeBitmap)
                {
                    return;
                }
                _writeableQRCodeBitmap = value;
                OnPropertyChanged(() => WriteableQRCodeBitmap);
            }
        }

        private int _qRCodeWidth = 640;
        public int QRCodeWidth
        {
            get { return _qRCodeWidth; }
            set
            {
                if (value == _qRCodeWidth)
                {
                    return;
                }
                _qRCodeWidth = value;
                OnPropertyChanged(() => QRCodeWidth);
            }
        }

        private int _qRCodeHeight = 480;
        public int QRCodeHeight
        {
            get { return _qRCodeHeight; }
            set
            {
                if (value == _qRCodeHeight)
                {
                    return;
                }
                _qRCodeHeight = value;
                OnPropertyChanged(() => QRCodeHeight);
            }
        }

        private bool _isImageVisible;
        public bool IsImageVisible
        {
            get { return _isImageVisible; }
            set
            {
                if (value == _isImageVisible)
                {
                    return;
                }
                _isImageVisible = value;
                OnPropertyChanged(() => IsImageVisible);
            }
        }

        private MediaCapture _mediaCapture;
        public MediaCapture MediaCapture
        {
            // Created lazily on first access, so after `CleardownResources` sets it to null the
            // next scan gets a new capture object.
            get { return _mediaCapture ??= new MediaCapture(); }
            set { _mediaCapture = value; }
        }

        private CaptureElement _captureElement;
        public CaptureElement CaptureElement
        {
            get { return _captureElement ??= new CaptureElement(); }
            set { _captureElement = value; }
        }

        private bool _isVideoVisible;
        public bool IsVideoVisible
        {
            get { return _isVideoVisible; }
            set
            {
                if (value == _isVideoVisible)
                {
                    return;
                }
                _isVideoVisible = value;
                OnPropertyChanged(() => IsVideoVisible);
            }
        }

        private string _displayMessage;
        public string DisplayMessage
        {
            get { return _displayMessage; }
            set
            {
                if (value == _displayMessage)
                {
                    return;
                }
                _displayMessage = value;
                OnPropertyChanged(() => DisplayMessage);
            }
        }

        /// <summary>
        /// Full decoded text, set only after a camera read; `DisplayMessage` holds a shortened
        /// copy.
        /// </summary>
        public string QRCodeData { get; private set; }

        public IEnumerable<WizardCommand> Commands
        {
            get { return _commands; }
        }

        public string Title => Properties.Resources.QRCodeReader;

        public UnplannedIncomingStockFromMobileWarehouseDialogItemViewModel(
            IEventAggregator eventAggregator) : base(eventAggregator)
        {
            _writeableQRCodeBitmap = new WriteableBitmap(QRCodeWidth, QRCodeWidth);
            SetupWizardCommands();
            // Lets a wizard close that happens during an active scan stop the capture loop.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        /// <summary>
        /// The `async void` handler is fire-and-forget, so the event publisher does not wait for
        /// cancellation to finish.
        /// </summary>
        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Cancel work runs only when the wizard closes with unsaved changes. Other
            // states are ignored.
            if (obj == WizardState.CloseWizard && HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        protected override async Task OnCancelChangesAsync()
        {
            _bExit = true;
            // Only raises the flag; the capture loop notices it after its current pass completes.
            await Task.Yield();
        }

        private void SetupWizardCommands()
        {
            // The step offers Next followed by Cancel.
            var saveCommands = WizardCommand.FromWizardAction(WizardAction.Next);
            _commands.Add(saveCommands);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }

        private void SaveOnNext(WizardCommandArgs arg)
        {
            // Replaces the requested action with None, so the wizard does not carry out that
            // action.
            arg.WizardAction = WizardAction.None;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            InitialiseControl();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            CleardownResources();
        }

        /// <summary>
        /// Because this is `async void`, the catch below is the only handler for failures in the
        /// scan.
        /// </summary>
        private async void InitialiseControl()
        {
            try
            {
                IsVideoVisible = true;
                _bExit = false;
                MediaCaptureInitializationSettings mediaInitSettings = default;
                var
                    videoDeviceInformationCollection =
                        await DeviceInformation.FindAllAsync(
                            DeviceClass.VideoCapture);
                // True when the lookup returned null or an empty collection.
                if (videoDeviceInformationCollection is not {Count: >= 1})
                {
                    DisplayMessage = "No camera found, decoding static image";
                    await DecodeStaticResource();
                }
                else
                {
                    // With exactly one device that device is used; with two or more, the device at
                    // index 1 is chosen, e.g. the second of three.
                    if (videoDeviceInformationCollection.Count == 1)
                    {
                        mediaInitSettings = new MediaCaptureInitializationSettings
                        {
                            VideoDeviceId = videoDeviceInformationCollection[0].Id
                        };
                    }
                    else
                    {
                        mediaInitSettings = new MediaCaptureInitializationSettings
                        {
                            VideoDeviceId = videoDeviceInformationCollection[1].Id
                        };
                    }

                    await MediaCapture.InitializeAsync(mediaInitSettings);

                    CaptureElement.Source = MediaCapture;
                    await MediaCapture.StartPreviewAsync();
                    // Each pass takes a photo, decodes it and deletes it; the loop repeats until a
                    // code decodes or cancellation sets `_bExit`.
                    while (_result == null && !_bExit)
                    {
                        // `ReplaceExisting` lets every pass reuse the same file name, and the file
                        // is removed at the end of the pass.
                        var myPictures = await KnownFolders.PicturesLibrary.CreateFileAsync("qrscan.jpg",
                            CreationCollisionOption.ReplaceExisting);

                        await MediaCapture.CapturePhotoToStorageFileAsync(ImageEncodingProperties.CreateJpeg(),
                            myPictures);
                        var stream = await myPictures.OpenReadAsync();

                        // The first 1x1 bitmap is loaded only to learn the photo's pixel size. A
                        // bitmap of that size is then created and the stream rewound to 0 before
                        // loading again; without the `Seek`, the second `SetSource` would start at
                        // the end of the stream.
                        var writeableBmp = new WriteableBitmap(1, 1);
                        writeableBmp.SetSource(stream);
                        writeableBmp = new WriteableBitmap(writeableBmp.PixelWidth, writeableBmp.PixelHeight);
                        stream.Seek(0);

                        writeableBmp.SetSource(stream);
                        _result = ScanBitmapWithBarcodeReader(writeableBmp);
                        stream.Dispose();

                        await myPictures.DeleteAsync(StorageDeleteOption.PermanentDelete);
                    }

                    // The preview is stopped here after the loop, so `CleardownResources` stops it
                    // only when no code was read.
                    await MediaCapture.StopPreviewAsync();
                    IsVideoVisible = false;

                    IsImageVisible = true;
                    QRCodeData = _result.Text;
                    // Shows at most 30 characters with separators turned into ", "; a 45-character
                    // code shows only its first 30 characters.
                    DisplayMessage = _result.Text.Substring(0, Math.Min(30, _result.Text.Length)).Replace(MobileInvPartOfflineMoveRow.SEPARATOR, ", ");
                    _bExit = true;
                }
            }
            catch (Exception)
            {
                // Failures in the device lookup, initialisation, capture or decoding all end here
                // with the settings message.
                DisplayMessage = Properties.Resources.CameraChangeSettingsMessage;
            }
        }

        private async Task DecodeStaticResource()
        {
            // Fallback used when no camera exists: a packaged image is decoded once, with no retry
            // loop.
            var photo = await Package.Current.InstalledLocation.GetFileAsync(@"Assets\" + "1.jpg");
            IRandomAccessStream stream = await photo.OpenReadAsync();

            var writeableBmp = new WriteableBitmap(1, 1);
            writeableBmp.SetSource(stream);
            writeableBmp = new WriteableBitmap(writeableBmp.PixelWidth, writeableBmp.PixelHeight);
            stream.Seek(0);

            writeableBmp.SetSource(stream);
            // The image is shown even if decoding fails, and the failure text is appended to the
            // existing message.
            WriteableQRCodeBitmap = writeableBmp;
            IsVideoVisible = false;
            IsImageVisible = true;
            _result = ScanBitmapWithBarcodeReader(writeableBmp);
            if (_result == null)
            {
                DisplayMessage += Properties.Resources.UnableToReadQRCodeData;
            }
        }

        private Result ScanBitmapWithBarcodeReader(WriteableBitmap writeableBmp)
        {
            // `AutoRotate` lets the reader also try rotated orientations of the frame.
            var reader = new BarcodeReaderGeneric {AutoRotate = true};
            // Passes the raw pixel buffer, copied to an array, with the bitmap's width and height;
            // returns null when no barcode is found.
            var result = reader.Decode(writeableBmp.PixelBuffer.ToArray(), writeableBmp.PixelWidth,
                writeableBmp.PixelHeight, RGBLuminanceSource.BitmapFormat.Unknown);

            // Only a frame that decoded replaces the displayed bitmap, so failed passes leave it
            // unchanged.
            if (result != null)
            {
                WriteableQRCodeBitmap = writeableBmp;
            }

            return result;
        }

        private bool CheckPlanInventoryIsPresent(string qrcodeData)
        {
            var offlineMove = MobileInvPartOfflineMoveRow.CreateFromQRCodeData(qrcodeData);
            return offlineMove == null;
        }

        private async void CleardownResources()
        {
            try
            {
                // Stops the preview only when nothing was read, because a successful read already
                // stopped it in `InitialiseControl`.
                if (string.IsNullOrEmpty(_result?.Text))
                {
                    await MediaCapture?.StopPreviewAsync();
                }
            }
            catch (Exception)
            {
                DisplayMessage = Properties.Resources.CameraChangeSettingsMessage;
            }
            finally
            {
                // Disposes through the field so that the lazy getter does not create a new
                // instance just to dispose it.
                _mediaCapture?.Dispose();
                MediaCapture = null;
                CaptureElement = null;
                WriteableQRCodeBitmap = null;
                // Clearing the result lets the next `InitialiseControl` enter its loop again.
                _result = null;
            }
        }

        /// <summary>
        /// Adapter that forwards to `OnNavigatedFrom`; the suspending argument is not used.
        /// </summary>
        public void OnNavigatedFrom_W(NavigationEventArgs e, object suspending, Dictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        /// <summary>
        /// Adapter that forwards to `OnNavigatedTo`; the navigation mode is not used.
        /// </summary>
        public void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
    }
}
