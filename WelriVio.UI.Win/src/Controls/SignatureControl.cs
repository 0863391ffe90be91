/*
 * Keeps an ink pad and a byte-array property in step both ways: each collected stroke makes
 * SaveStrokes write every stroke on the canvas to bytes and set SignatureByteArray, while a value
 * set from outside clears the canvas and loads strokes from it. The _saving flag marks the
 * property set done by SaveStrokes, so that its change callback does not clear and reload the ink
 * just drawn.
 */
using System;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Signature capture pad: what is drawn with pen, mouse or touch is kept in SignatureByteArray
    /// (the ink saved as an image with the strokes embedded); setting it to null clears the pad.
    /// </summary>
    public sealed class SignatureControl : UserControl
    {
        public static readonly DependencyProperty SignatureByteArrayProperty =
            DependencyProperty.Register(nameof(SignatureByteArray), typeof(byte[]), typeof(SignatureControl), new PropertyMetadata(null, OnSignatureByteArrayChanged));

        private readonly InkCanvas _canvas = new InkCanvas();
        /// <summary>
        /// True only around the assignment in SaveStrokes; the change callback reads it before its
        /// first await, so it still sees true there.
        /// </summary>
        private bool _saving;

        public SignatureControl()
        {
            _canvas.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.Mouse | CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Touch;
            // Fires once a stroke is finished, not while it is being drawn.
            _canvas.InkPresenter.StrokesCollected += (s, e) => SaveStrokes();
            Content = new Border
            {
                MinHeight = 150,
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Gray),
                Background = new SolidColorBrush(Colors.White),
                Child = _canvas
            };
        }

        public byte[] SignatureByteArray
        {
            get => (byte[])GetValue(SignatureByteArrayProperty);
            set => SetValue(SignatureByteArrayProperty, value);
        }

        private static async void OnSignatureByteArrayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SignatureControl)d;
            if (control._saving)
                return;

            var strokes = control._canvas.InkPresenter.StrokeContainer;
            // The pad is cleared before any load, so null or an empty array leaves it empty.
            strokes.Clear();
            if (e.NewValue is byte[] bytes && bytes.Length > 0)
            {
                try
                {
                    using (var stream = new InMemoryRandomAccessStream())
                    {
                        var writer = new DataWriter(stream);
                        writer.WriteBytes(bytes);
                        // StoreAsync moves the written bytes into the stream; reading then starts
                        // again at 0 because writing left the position at the end.
                        await writer.StoreAsync();
                        await strokes.LoadAsync(stream.GetInputStreamAt(0));
                    }
                }
                catch (Exception)
                {
                    // A signature stored without its strokes (drawn on another device) cannot be
                    // drawn on again; the pad starts empty.
                }
            }
        }

        private async void SaveStrokes()
        {
            using (var stream = new InMemoryRandomAccessStream())
            {
                await _canvas.InkPresenter.StrokeContainer.SaveAsync(stream);
                var reader = new DataReader(stream.GetInputStreamAt(0));
                // Sized from the stream after SaveAsync, so the array holds exactly the saved ink.
                var bytes = new byte[stream.Size];
                await reader.LoadAsync((uint)stream.Size);
                reader.ReadBytes(bytes);

                _saving = true;
                SignatureByteArray = bytes;
                _saving = false;
            }
        }
    }
}
