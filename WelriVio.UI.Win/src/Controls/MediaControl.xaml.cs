/*
 * Shows a picture preview and records microphone audio within one user control. A picture comes
 * either from a bound MediaBuffer byte array or from the file picker or camera. Those two read the
 * chosen file into bytes, set MediaBuffer and MediaFilePath, and raise SelectedMediaFileChanged.
 * The MediaBuffer callback then decodes the bytes into a BitmapImage, falling back to a pale
 * placeholder bitmap drawn at construction. Recording lazily creates one MediaCapture, writes MP3
 * into an in-memory stream and runs a 100 ms DispatcherTimer to show elapsed time, while a version
 * counter lets only the newest image load update the display.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System.Threading;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using WelriVio.UI.Resources;
using System.Threading.Tasks;

namespace WelriVio.UI.Controls
{
    public sealed partial class MediaControl : UserControl
    {
        /// <summary>
        /// Every change, including one made through a binding, reloads the displayed image and then
        /// refreshes the status text through the instance OnMediaBufferChanged.
        /// </summary>
        public static readonly DependencyProperty MediaBufferProperty = DependencyProperty.Register("MediaBuffer", typeof(byte[]),
            typeof(MediaControl), new PropertyMetadata(null, OnMediaBufferChanged));

        /// <summary>
        /// A change here only refreshes the status text. Nothing is loaded from the path itself.
        /// </summary>
        public static readonly DependencyProperty MediaFilePathProperty = DependencyProperty.Register("MediaFilePath", typeof(string),
            typeof(MediaControl), new PropertyMetadata(null, OnMediaFilePathChanged));
        
        /// <summary>
        /// Defaults to Visible. The change callback copies each new value directly onto grdBar.
        /// </summary>
        public static readonly DependencyProperty IsBarVisibilityProperty = DependencyProperty.Register("IsBarVisibility", typeof(Visibility),
            typeof(MediaControl), new PropertyMetadata(Visibility.Visible, OnIsBarVisibilityChanged));

        /// <summary>
        /// Carries the bytes just read and the path they came from to SelectedMediaFileChanged
        /// subscribers. Path stays null when the constructor is given no path.
        /// </summary>
        public class MediaEventArgs : EventArgs
        {
            public string Path { get; private set; }

            public byte[] Source { get; private set; }

            public MediaEventArgs(byte[] source, string path = null)
            {
                Source = source;
                Path = path;
            }
        }

        public enum MediaType
        {
            PHOTO,
            VIDEO,
            AUDIO
        }

        public MediaType CurrentMediaType { get; private set; }

        private WriteableBitmap _wbPlaceHolder;
        /// <summary>
        /// Guards InitializeAudioCapture so that the MediaCapture, its event handlers and the timer
        /// are set up once per control after a successful initialisation.
        /// </summary>
        private bool _initializedAudioCapture;
        private MediaCapture _mediaCapture;
        /// <summary>
        /// Receives the MP3 data. StartRecording assigns a fresh in-memory stream each time a
        /// recording begins.
        /// </summary>
        private IRandomAccessStream _audioStream;
        public enum RecordingMode { RECORDING, STOPPED }
        /// <summary>
        /// RecordMicrophoneAsync acts only while this is STOPPED. StopAudioRecording or a failed
        /// start sets it back to STOPPED.
        /// </summary>
        private RecordingMode _microphone_recording = RecordingMode.STOPPED;
        private DispatcherTimer _timer;
        /// <summary>
        /// Grows by one timer interval per tick, so it counts ticks rather than measuring
        /// wall-clock time.
        /// </summary>
        private TimeSpan _elapsedTime;
        /// <summary>
        /// Each LoadImage call bumps this and keeps its own copy. A decode that finishes after a
        /// newer call has started sees a mismatch and leaves the display alone.
        /// </summary>
        private int _imageVersion = 0;

        public event EventHandler<MediaEventArgs> SelectedMediaFileChanged;

        public byte[] MediaBuffer
        {
            get { return (byte[])GetValue(MediaBufferProperty); }
            set { SetValue(MediaBufferProperty, value); }
        }

        private static void OnMediaBufferChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MediaControl;
            if (control != null)
            {
                var bytes = e.NewValue as byte[];
                control.OnMediaBufferChanged(bytes);
            }
        }

        /// <summary>
        /// The image is loaded first and the status is refreshed second. The status check reads
        /// only MediaBuffer and MediaFilePath, so it does not wait for decoding to finish.
        /// </summary>
        private void OnMediaBufferChanged(byte[] bytes)
        {
            LoadImage(bytes);
            UpdatePictureStatus();
        }

        public string MediaFilePath
        {
            get { return (string)GetValue(MediaFilePathProperty); }
            set { SetValue(MediaFilePathProperty, value); }
        }

        private static void OnMediaFilePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MediaControl;
            if (control != null)
            {
                var filepath = e.NewValue as string;
                control.OnMediaFilePathChanged(filepath);
            }
        }

        private void OnMediaFilePathChanged(string filepath)
        {
            UpdatePictureStatus();
        }

        /// <summary>
        /// Null means no image, and the placeholder bitmap is shown in its place.
        /// </summary>
        private void OnImageSourceChanged(ImageSource imageSource)
        {
            imgDisplayImage.Source = imageSource ?? _wbPlaceHolder;
        }

        public Visibility IsBarVisibility
        {
            get { return (Visibility)GetValue(IsBarVisibilityProperty); }
            set { SetValue(IsBarVisibilityProperty, value); }
        }

        private static void OnIsBarVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (MediaControl)d;
            if (v != null)
                v.grdBar.Visibility = (Visibility)e.NewValue;
        }

        /// <summary>
        /// InitializeComponent must run first because every later step touches named XAML elements.
        /// The clear button starts hidden and the audio bar starts collapsed.
        /// </summary>
        public MediaControl()
        {
            InitializeComponent();
            DrawPlaceholderBitmap();
            InitializeLanguage();
            AttachEvents(true);
            btnClear.Visibility = Visibility.Collapsed;
            ShowAudioControls(false);
        }

        private void InitializeLanguage()
        {
            this.btnAdd.Label = LocalisedStrings.File;
            this.btnCamera.Label = LocalisedStrings.Camera;
            this.btnMicrophone.Label = LocalisedStrings.Min;
            this.txbDurationLabel.Text = LocalisedStrings.Duration;
        }
        private void RemoveEvents()
        {
            AttachEvents(false);
        }

        /// <summary>
        /// The four handlers are always removed first, so calling this with true repeatedly never
        /// subscribes a handler twice. Removing a delegate that is not subscribed has no effect on
        /// a C# event. With false, the buttons are left with no handlers.
        /// </summary>
        private void AttachEvents(bool attach)
        {
            btnAdd.Click -= AddFromFile_Click;
            btnCamera.Click -= AddFromCamera_Click;
            btnMicrophone.Click -= AddFromMicrophone_Click;
            btnClear.Click -= ClearMedia_Click;
            if (attach)
            {
                btnAdd.Click += AddFromFile_Click;
                btnCamera.Click += AddFromCamera_Click;
                btnMicrophone.Click += AddFromMicrophone_Click;
                btnClear.Click += ClearMedia_Click;
            }
        }
        private void EnableButtons(bool enable = true)
        {
            btnAdd.IsEnabled = btnCamera.IsEnabled = btnClear.IsEnabled = btnMicrophone.IsEnabled = enable;
        }

        private void DisableButtons()
        {
            EnableButtons(false);
        }

        /// <summary>
        /// Checking IsEnabled and disabling the button straight away means a second click cannot
        /// open a second picker. AddPictureFromFile re-enables the button in its finally block.
        /// </summary>
        private void AddFromFile_Click(object sender, RoutedEventArgs e)
        {
            if (btnAdd.IsEnabled )
            {
                btnAdd.IsEnabled = false;
                AddPictureFromFile();
            }
        }

        private void AddFromCamera_Click(object sender, RoutedEventArgs e)
        {
            if (btnCamera.IsEnabled)
            {
                btnCamera.IsEnabled = false;
                CaptureCameraImageAsync();
            }
        }

        /// <summary>
        /// The button stays disabled for the whole recording. StopAudioRecording or a failed start
        /// enables it again.
        /// </summary>
        private void AddFromMicrophone_Click(object sender, RoutedEventArgs e)
        {
            if (btnMicrophone.IsEnabled)
            {
                btnMicrophone.IsEnabled = false;
                RecordMicrophoneAsync();
            }
        }

        private void ClearMedia_Click(object sender, RoutedEventArgs e)
        {
            if (btnClear.IsEnabled)
            {
                btnClear.IsEnabled = false;
                ClearMedia();
            }
        }

        /// <summary>
        /// Runs as async void, so the caller does not wait. A cancelled picker returns null and
        /// nothing changes. Any exception from the picker or from reading the file is swallowed,
        /// and the finally block always reattaches handlers and re-enables the button.
        /// </summary>
        private async void AddPictureFromFile()
        {
            try
            {
                RemoveEvents();
                FileOpenPicker fop = new FileOpenPicker();
                fop.ViewMode = PickerViewMode.Thumbnail;
                fop.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
                // Only JPEG and PNG files are offered to the user.
                fop.FileTypeFilter.Add(".jpg");
                fop.FileTypeFilter.Add(".jpeg");
                fop.FileTypeFilter.Add(".png");

                var file = await fop.PickSingleFileAsync();
                if (file != null)
                    await SetStorageFileImageSourceAsync(file);
            }
            catch (Exception)
            {
                
            }
            finally 
            {
                AttachEvents(true);
                if (!btnAdd.IsEnabled)
                    btnAdd.IsEnabled = true;
            }
        }

        private async void CaptureCameraImageAsync()
        {
            try
            {
                RemoveEvents();
                CameraCaptureUI ccu = new CameraCaptureUI();
                // Captured photos are delivered as JPEG files, which
                // SetStorageFileImageSourceAsync reads the same way as picked files.
                ccu.PhotoSettings.Format = CameraCaptureUIPhotoFormat.Jpeg;

                var file = await ccu.CaptureFileAsync(CameraCaptureUIMode.Photo);
                if (file != null)
                    await SetStorageFileImageSourceAsync(file);
            }
            catch (Exception)
            {
                
            }
            finally
            {
                AttachEvents(true);
                if (!btnCamera.IsEnabled)
                    btnCamera.IsEnabled = true;
            }
        }

        /// <summary>
        /// The state is set to RECORDING before the first await. If initialisation or starting
        /// fails, the state is reset and the button re-enabled, and the audio controls stay hidden.
        /// </summary>
        private async void RecordMicrophoneAsync()
        {
            if (this._microphone_recording == RecordingMode.STOPPED)
            {
                this._microphone_recording = RecordingMode.RECORDING;
                try
                {
                    await InitializeAudioCapture();
                    await this.StartRecording();
                    UpdateAudioControlIcons(RecordingMode.RECORDING);
                    ShowAudioControls();
                }
                catch (Exception)
                {
                    this._microphone_recording = RecordingMode.STOPPED;
                    btnMicrophone.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Failed and RecordLimitationExceeded handlers and the timer are attached only after
        /// InitializeAsync succeeds. A failed attempt therefore leaves nothing subscribed, and the
        /// next call retries with a new MediaCapture.
        /// </summary>
        private async Task InitializeAudioCapture()
        {
            if (!this._initializedAudioCapture)
            {
                // The flag is set before InitializeAsync is awaited, so overlapping calls create
                // only one MediaCapture. If initialisation throws, the flag is cleared again.
                this._initializedAudioCapture = true;

                this._mediaCapture = new MediaCapture();
                // Audio-only streaming mode, so no video device is involved in this capture.
                var settings = new MediaCaptureInitializationSettings
                {
                    StreamingCaptureMode = StreamingCaptureMode.Audio,
                    MediaCategory = MediaCategory.Other,
                    AudioProcessing = Windows.Media.AudioProcessing.Default
                };
                try
                {
                    await this._mediaCapture.InitializeAsync(settings);
                }
                catch (Exception)
                {
                    this._initializedAudioCapture = false;
                    throw;
                }

                this._mediaCapture.Failed += this.MediaCaptureOnFailed;
                this._mediaCapture.RecordLimitationExceeded += MediaCaptureOnRecordLimitationExceeded;

                InitTimer();
            }
        }

        private void InitTimer()
        {
            _timer = new DispatcherTimer();
            // 100 ms interval. For example, 25 ticks give an elapsed time of 2.5 s.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _timer.Tick += TimerOnTick;
        }

        private void TimerOnTick(object sender, object o)
        {
            _elapsedTime = _elapsedTime.Add(_timer.Interval);
            // Backslashes escape the separators in the custom TimeSpan format, so 83.4 s renders
            // as "00:01:23.40". The string is assigned to DataContext, not directly to Text.
            this.txbDuration.DataContext = _elapsedTime.ToString("hh\\:mm\\:ss\\.ff");
        }

        /// <summary>
        /// MediaCapture events can arrive off the UI thread, so the work is marshalled to the
        /// dispatcher before controls are touched. Recording is stopped first, and only then is the
        /// dialog shown.
        /// </summary>
        private async void MediaCaptureOnRecordLimitationExceeded(MediaCapture sender)
        {
            await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
            {
                await StopAudioRecording();
                await new MessageDialog("The recording has stopped because you exceeded the maximum recording length. (MT)", LocalisedStrings.RecordingStopped).ShowAsync();
            });
        }

        /// <summary>
        /// Marshals to the UI thread and only shows a dialog. The recording state and buttons are
        /// left as they are.
        /// </summary>
        private async void MediaCaptureOnFailed(MediaCapture sender, MediaCaptureFailedEventArgs errorEventArgs)
        {
            await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
            {
                await new MessageDialog(string.Format("The audio capture failed (MT): {0}", errorEventArgs.Message), "Capture Failed (MT)").ShowAsync();
            });
        }

        private async Task StartRecording()
        {
            // AudioEncodingQuality.Auto lets the platform choose the MP3 bitrate.
            var mediaEncodingProfile = MediaEncodingProfile.CreateMp3(AudioEncodingQuality.Auto);

            this._audioStream = new InMemoryRandomAccessStream();
            await this._mediaCapture.StartRecordToStreamAsync(mediaEncodingProfile, this._audioStream);
            UpdateAudioControlIcons(RecordingMode.RECORDING);
            this._timer.Start();
        }

        /// <summary>
        /// Defaults to showing. All four audio elements are always toggled together.
        /// </summary>
        private void ShowAudioControls(bool show = true)
        {
            if (show)
            {
                stkAudioBar.Visibility = btnAudioStopPlay.Visibility = btnAudioDelete.Visibility = Visibility.Visible;
                txbDuration.Visibility = Visibility.Visible;
            }
            else
            {
                stkAudioBar.Visibility = btnAudioStopPlay.Visibility = btnAudioDelete.Visibility = Visibility.Collapsed;
                txbDuration.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The Tag stores the mode so AudioStopPlay_Click can tell what the button currently means.
        /// The delete icon is reassigned on every call whatever the mode.
        /// </summary>
        private void UpdateAudioControlIcons(RecordingMode recordingMode)
        {
            switch(recordingMode)
            {
                case RecordingMode.RECORDING:
                    btnAudioStopPlay.Icon = new SymbolIcon(Symbol.Stop);
                    btnAudioStopPlay.Tag = recordingMode;
                    break;
                case RecordingMode.STOPPED:
                    btnAudioStopPlay.Icon = new SymbolIcon(Symbol.Play);
                    btnAudioStopPlay.Tag = recordingMode;
                    break;
            }
            btnAudioDelete.Icon = new SymbolIcon(Symbol.Delete);
        }

        /// <summary>
        /// Only the RECORDING mode does anything here, stopping the recording. A button tagged
        /// STOPPED is ignored by this handler.
        /// </summary>
        private void AudioStopPlay_Click(object sender, RoutedEventArgs e)
        {
            var button = (AppBarButton)sender;
            if (button != null)
            {
                var recordingMode = (RecordingMode)button.Tag;
                if (recordingMode == RecordingMode.RECORDING)
                {
                    StopAudioRecording();
                }
            }
        }

        /// <summary>
        /// Errors from StopRecordAsync are swallowed so that the icons, timer, state flag and
        /// microphone button are reset in every case.
        /// </summary>
        private async Task StopAudioRecording()
        {
            try
            {
                await this._mediaCapture.StopRecordAsync();
            }
            catch (Exception)
            {
            }
            UpdateAudioControlIcons(RecordingMode.STOPPED);
            this._timer.Stop();
            this._microphone_recording = RecordingMode.STOPPED;
            btnMicrophone.IsEnabled = true;
        }

        private async void SaveAudioFile_XX(object sender, RoutedEventArgs e)
        {
            using (var dataReader = new DataReader(this._audioStream.GetInputStreamAt(0)))
            {
                await dataReader.LoadAsync((uint)this._audioStream.Size);
                byte[] buffer = new byte[(int)this._audioStream.Size];
                dataReader.ReadBytes(buffer);
            }
        }

        private void AudioDelete_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// The whole file is read into one byte array sized from the stream length. MediaBuffer is
        /// set before MediaFilePath, so when the path callback refreshes the status the buffer is
        /// already filled and no error text appears. The event then receives the same array.
        /// </summary>
        private async Task SetStorageFileImageSourceAsync(StorageFile file)
        {
            if (file != null)
            {
                using (var stream = await file.OpenAsync(FileAccessMode.Read))
                {
                    var input = RandomAccessStreamReference.CreateFromStream(stream);
                    var sourceStream = await input.OpenReadAsync();

                    byte[] buffer = new byte[sourceStream.Size];
                    await sourceStream.ReadAsync(buffer.AsBuffer(), (uint)sourceStream.Size, InputStreamOptions.None);

                    this.MediaBuffer = buffer;
                    this.MediaFilePath = file.Path;
                    if (SelectedMediaFileChanged != null)
                        SelectedMediaFileChanged(this, new MediaEventArgs(buffer, file.Path));
                }
            }
        }

        private void UpdatePictureStatus()
        {
            // Text appears only when a path is set but no bytes are present. For example, path
            // "a.jpg" with a null buffer shows the message, while a null path always gives an
            // empty status.
            var unableToLocateImage = !string.IsNullOrEmpty(MediaFilePath) && (MediaBuffer == null || MediaBuffer.Length == 0);
            txtImageStatus.Text = unableToLocateImage ? Properties.Resources.UnableToLocatePicture : string.Empty;
        }

        /// <summary>
        /// Runs as async void and captures its version before the first await. A null buffer shows
        /// the placeholder at once. Otherwise the bytes are copied into an in-memory stream and
        /// decoded, and a decode error also falls back to the placeholder if this call is still the
        /// newest.
        /// </summary>
        private async void LoadImage(byte[] imageBuffer)
        {
            _imageVersion += 1;
            var version = _imageVersion;

            if (imageBuffer == null)
            {
                OnImageSourceChanged(null);
                return;
            }

            using (var bitmapStream = new InMemoryRandomAccessStream())
            {
                using (var dw = new DataWriter(bitmapStream.GetOutputStreamAt(0)))
                {
                    dw.WriteBytes(imageBuffer);
                    // StoreAsync commits the written bytes to the stream before the writer is
                    // disposed and decoding begins.
                    await dw.StoreAsync();
                }

                var source = new BitmapImage();
                try
                {
                    await source.SetSourceAsync(bitmapStream);
                }
                catch (Exception)
                {
                    if (_imageVersion == version)
                        OnImageSourceChanged(null);
                    return;
                }

                if (_imageVersion == version)
                    OnImageSourceChanged(source);
            }
        }

        /// <summary>
        /// Setting MediaBuffer to null already shows the placeholder through LoadImage.
        /// MediaFilePath is left unchanged, so if a path was set the status then shows the
        /// unable-to-locate message.
        /// </summary>
        public void ClearMedia()
        {
            DisableButtons();
            MediaBuffer = null;
            OnImageSourceChanged(null);
            EnableButtons(true);
        }

        /// <summary>
        /// The bitmap is sized from vbxImageContainer's Width and Height and displayed at once
        /// while still blank. Its pixels are computed on the thread pool, copied into the pixel
        /// buffer on return, and then Invalidate makes the image redraw.
        /// </summary>
        private async void DrawPlaceholderBitmap()
        {
            byte[] result = null;

            _wbPlaceHolder = new WriteableBitmap((int)vbxImageContainer.Width, (int)vbxImageContainer.Height);
            imgDisplayImage.Source = _wbPlaceHolder;

            var width = _wbPlaceHolder.PixelWidth;
            var height = _wbPlaceHolder.PixelHeight;

            await ThreadPool.RunAsync((action) => result = DrawFlatBlock(width, height));

            using (var stream = _wbPlaceHolder.PixelBuffer.AsStream())
            {
                await stream.WriteAsync(result, 0, result.Length);
            }

            this._wbPlaceHolder.Invalidate();
        }

        private byte[] DrawFlatBlock(int width, int height)
        {
            // Four bytes per pixel in WriteableBitmap's BGRA order. For example, 200×150 gives
            // 120000 bytes, each pixel near-white (250) in all three colour channels and fully
            // opaque (255 alpha).
            byte[] pixels = new byte[width * height * 4];
            int itr = 0;
            var white = Convert.ToByte(250);
            for (int h = 0; h < height; h++)
                for (int w = 0; w < width; w++)
                {
                    pixels[itr++] = white;
                    pixels[itr++] = white;
                    pixels[itr++] = white;
                    pixels[itr++] = 255;
                }

            return pixels;
        }
    }
}
