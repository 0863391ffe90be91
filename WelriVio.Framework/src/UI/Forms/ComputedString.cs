using System;

namespace WelriVio.Framework.UI.Forms
{
    /// <summary>
    /// A text that is computed elsewhere and tells when it changes.
    /// </summary>
    public class ComputedString
    {
        private string _value;

        public event EventHandler ValueChanged;

        public string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
