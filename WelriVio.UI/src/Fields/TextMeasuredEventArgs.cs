/*
 * Carries measured text to event handlers; Text is fixed at construction.
 */
using System;

namespace WelriVio.UI.Fields
{
    public class TextMeasuredEventArgs : EventArgs
    {
        public string Text { get; private set; }

        public TextMeasuredEventArgs(string text)
        {
            Text = text;
        }
    }
}
