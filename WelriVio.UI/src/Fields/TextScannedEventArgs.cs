/*
 * Carries scanned text to event handlers; Text is set once in the constructor.
 */
using System;

namespace WelriVio.UI.Fields
{
    public class TextScannedEventArgs : EventArgs
    {
        public string Text { get; private set; }

        public TextScannedEventArgs(string text)
        {
            Text = text;
        }
    }
}
