/*
 * Drives one wizard step that shows an offline inventory move as a QR code next to its editable
 * form. SetupDataAsync turns the move into a string and encodes it with ZXing into raw pixels. It
 * hands them to LoadQRCodeImageAsync, which reorders them on a thread-pool thread through
 * DrawQRCodeBlock and copies them into the shared bitmap, then it loads the form. The Next command
 * saves the form, and a wizard-close event discards unsaved edits. The bitmap is created once in
 * the constructor and reused for every load.
 */
#pragma warning disable CA1416
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.System.Threading;
using Windows.UI.Xaml.Navigation;
using WriteableBitmap = Windows.UI.Xaml.Media.Imaging.WriteableBitmap;
using ZXing;
using ZXing.Common;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class UnplannedOutgoingStockFromMobileWarehouseDialogItemViewModel : StockMoveViewModel, IWizardStep, IWizardNavigationAware
    {
        /// <summary>
        /// Created once in the constructor and overwritten in place by each QR load; the property
        /// setter only replaces the reference.
        /// </summary>
        private WriteableBitmap _writeableQRCodeBitmap;
        /// <summary>
        /// Pixel sizes used for both encoding and DrawQRCodeBlock; changing them after construction
        /// does not resize _writeableQRCodeBitmap.
        /// </summary>
        private int _qRCodeWidth = 250;
        private int _qRCodeHeight = 250;

        private Windows.UI.Xaml.Media.ImageSource _imageSource;

        public UnplannedOutgoingStockForRecieverFormData UnplannedOutgoingStockForRecieverFormData { get; private set; }

        public WriteableBitmap WriteableQRCodeBitmap
        {
            get => _writeableQRCodeBitmap;
            set
            {
                if (value != _writeableQRCodeBitmap)
                {
                    _writeableQRCodeBitmap = value;
                    OnPropertyChanged(() => WriteableQRCodeBitmap);
                }
            }
        }

        public int QRCodeWidth
        {
            get => _qRCodeWidth;
            set
            {
                if (value != _qRCodeWidth)
                {
                    _qRCodeWidth = value;
                    OnPropertyChanged(() => QRCodeWidth);
                }
            }
        }

        public int QRCodeHeight
        {
            get => _qRCodeHeight;
            set
            {
                if (value != _qRCodeHeight)
                {
                    _qRCodeHeight = value;
                    OnPropertyChanged(() => QRCodeHeight);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises change notification even when the same value
        /// is assigned again.
        /// </summary>
        public Windows.UI.Xaml.Media.ImageSource ImageSource { 
            get => _imageSource;
            set 
            {
                _imageSource = value;
                OnPropertyChanged(() => ImageSource);
            }
        }

        private readonly ObservableCollection<WizardCommand> _commands = new      ObservableCollection<WizardCommand>();
        /// <summary>
        /// Holds Next then Cancel, filled once by SetupWizardCommands in the constructor.
        /// </summary>
        public IEnumerable<WizardCommand> Commands => _commands;
        public string Title
        {
            get { return UnplannedOutgoingStockForRecieverFormData.FormTitleText; }
        }

        /// <summary>
        /// The bitmap takes QRCodeWidth for both sides; with the defaults that is 250 by 250
        /// pixels, 250 * 250 * 4 = 250,000 bytes, the same length DrawQRCodeBlock produces for the
        /// default sizes.
        /// </summary>
        public UnplannedOutgoingStockFromMobileWarehouseDialogItemViewModel(IEventAggregator eventAggregator, IUiController uiController) : base(eventAggregator)
        {
            _writeableQRCodeBitmap = new WriteableBitmap(QRCodeWidth, QRCodeWidth);
            UnplannedOutgoingStockForRecieverFormData = new UnplannedOutgoingStockForRecieverFormData(uiController);
            SetupWizardCommands();

            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }
        
        /// <summary>
        /// Unwraps the event arguments so the state-based overload does the work.
        /// </summary>
        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        /// <summary>
        /// Runs as a fire-and-forget handler, so the event publisher does not wait for the discard
        /// to finish.
        /// </summary>
        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Only the wizard closing discards edits, and only when there are unsaved changes, so
            // a clean form is left untouched.
            if (obj == WizardState.CloseWizard)
            {
                if (this.HasChanges)
                {
                    await CancelChangesAsync();
                }
            }
            return;
        }

        /// <summary>
        /// Supplies the discard step for this view model by passing it on to the form data.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await UnplannedOutgoingStockForRecieverFormData.CancelChangesAsync();
        }
        /// <summary>
        /// A null move skips the QR code but is still passed to the form data; encoding failures
        /// are caught so the form still loads.
        /// </summary>
        public async Task SetupDataAsync(MobileInvPartOfflineMoveRow inventoryPartOfflineMove)
        {
            if (inventoryPartOfflineMove != null)
            {
                string qrStr = inventoryPartOfflineMove.PrepareQRString();

                try
                {
                    var barcodeWriter = new BarcodeWriterPixelData();

                    barcodeWriter.Format = BarcodeFormat.QR_CODE;
                    barcodeWriter.Options = new EncodingOptions
                    {
                        Height = QRCodeHeight,
                        Width = QRCodeWidth
                    };
                    // Pixels holds four bytes per pixel, row by row, the order in which
                    // DrawQRCodeBlock walks them.
                    var data = barcodeWriter.Write(qrStr).Pixels;
                    // The writer's pixels are B, G, R, A; DrawQRCodeBlock reads A, R, G, B.
                    for (int i = 0; i < data.Length; i += 4)
                        Array.Reverse(data, i, 4);
                    // Not awaited: the image is drawn in the background while the form loads and
                    // the dialog is shown.
                    LoadQRCodeImageAsync(data, QRCodeWidth, QRCodeHeight);
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                }
            }

            UnplannedOutgoingStockForRecieverFormData.LoadNewInventoryPartOfflineMove(inventoryPartOfflineMove);

            //We need to yield execution, so that we allow the dialog to be shown.
            await    Task.Yield();

        }
        /// <summary>
        /// The pixel reordering runs on a thread-pool thread; the write into the bitmap happens
        /// after the await, back on the calling context. Any failure leaves the bitmap's previous
        /// pixels in place.
        /// </summary>
        private async void LoadQRCodeImageAsync(byte[] imageBuffer, int width, int height)
        {
            if (imageBuffer == null)
            { // No new image to load.
                return;
            }

            try
            {
                byte[] result = null;
                await ThreadPool.RunAsync(action =>
                {
                    result = DrawQRCodeBlock(width, height, imageBuffer);
                });

                // Guards against DrawQRCodeBlock returning null, which it does only for a null
                // buffer.
                if (result != null)
                {
                    using (Stream stream = _writeableQRCodeBitmap.PixelBuffer.AsStream())
                    {
                        await stream.WriteAsync(result, 0, result.Length);
                    }
                    // The image shows the written pixels only once the bitmap is told to redraw.
                    _writeableQRCodeBitmap.Invalidate();
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }


        /// <summary>
        /// Copies width*height pixels from four-byte groups into a new buffer of the same layout:
        /// output bytes 0, 1 and 2 take input offsets 2, 3 and 1, and byte 3 is set to 255, so
        /// every pixel is opaque. The input must hold at least width*height*4 bytes, or indexing
        /// throws. Example: for pixel 1, the input group starts at 4, and output bytes 4, 5 and 6
        /// take input bytes 6, 7 and 5.
        /// </summary>
        private byte[] DrawQRCodeBlock(int width, int height, byte[] imageBuffer)
        {
            if (imageBuffer == null)
            { // No new image to load.
                return null;
            }
            byte myByte = Convert.ToByte(0xff);
            byte[] newImage = new byte[width * height * 4];
            int newCnt = 0;
            int imageBufferCnt = 0;
            for (int k = 0; k < height; k++)
            {
                for (int j = 0; j < width; j++)
                {
                    //C# alpha last                  
                    newImage[newCnt++] = imageBuffer[imageBufferCnt + 2];
                    newImage[newCnt++] = imageBuffer[imageBufferCnt + 3];
                    newImage[newCnt++] = imageBuffer[imageBufferCnt + 1];
                    newImage[newCnt++] = myByte;
                    imageBufferCnt += 4;
                }

            }
            return newImage;
        }

        /// <summary>
        /// Next is wired to SaveOnNext; Cancel keeps its default action.
        /// </summary>
        private void SetupWizardCommands()
        {
            var command = WizardCommand.FromWizardAction(WizardAction.Next);
            command.Action = SaveOnNext;
            _commands.Add(command);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }

        /// <summary>
        /// When the save fails, Next is replaced with WizardAction.None, so no navigation is
        /// requested while the form could not be saved.
        /// </summary>
        private async Task SaveOnNext(WizardCommandArgs arg)
        {
            if (!await UnplannedOutgoingStockForRecieverFormData.SaveChangesAsync())
            {
                arg.WizardAction = WizardAction.None;
            }
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
        }

        public override void      OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }

        /// <summary>
        /// Adapter for the wizard host: drops the suspending flag and forwards to the standard
        /// override.
        /// </summary>
        public void OnNavigatedFrom_W(NavigationEventArgs e, object suspending, Dictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        /// <summary>
        /// Likewise drops the navigation mode and forwards to the standard override.
        /// </summary>
        public void OnNavigatedTo_W(NavigationEventArgs e, Windows.UI.Xaml.Navigation.NavigationMode navigationMode, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
    }
}
#pragma warning restore CA1416
