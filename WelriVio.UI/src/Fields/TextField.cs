using WelriVio.Database;
using WelriVio.UI.Model;
using WelriVio.Utility;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Text entry field. Each assigned value is truncated to MaxLength and then case-converted, and
    /// an empty string is stored as null.
    /// </summary>
    public class TextField : EntryField
    {
        /// <summary>
        /// If <see cref="Value"/> is changed to something which exceeds <see cref="MaxLength"/> then it will be set to a truncated substring instead.
        /// </summary>
        public int MaxLength
        {
            // Changing MaxLength does not re-truncate a value that was already stored. Only later
            // assignments are cut.
            get => _maxLength;
            set
            {
                if (_maxLength != value)
                {
                    _maxLength = value;
                    OnPropertyChanged(nameof(MaxLength));
                }
            }
        }

        private int _maxLength = int.MaxValue;

        private object _value;
        private string _maskFormat;
        private bool _accentedCharsAllowed;
        private bool _hasHtmlText;
        private TextFormats _textFormat;
        private ContentType _contentType;

        public TextField()
        {
            FieldType = "TextField";
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public override object Value
        {
            get
            {
                // The getter always refreshes from base.Value and never returns null. A null
                // stored value reads back as an empty string.
                _value = base.Value;
                return _value ?? string.Empty;
            }
            set
            {
                _value = value;

                // An empty string is stored as null so that an empty field and an unset field look
                // the same underneath.
                if (Equals(_value, string.Empty))
                {
                    _value = null;
                    base.Value = _value;
                    return;
                }

                var text = _value as string;
                // Truncation happens before case conversion, so the stored length is at most
                // MaxLength.
                if (text != null && text.Length > MaxLength)
                {
                    text = text.Substring(0, MaxLength);
                }

                if (text != null)
                {
                    // The invariant culture is used so that case conversion gives the same result
                    // on every device locale.
                    switch (TextFormat)
                    {
                        case TextFormats.Uppercase:
                            text = text.ToUpperInvariant();
                            break;

                        case TextFormats.Lowercase:
                            text = text.ToLowerInvariant();
                            break;
                    }
                }

                // A non-string value is stored as null here, because the `as` cast yields null.
                _value = text;
                base.Value = _value;
            }
        }

        public string MaskFormat
        {
            get => _maskFormat;
            set => SetProperty(ref _maskFormat, value);
        }

        public bool AccentedCharsAllowed
        {
            get => _accentedCharsAllowed;
            set => SetProperty(ref _accentedCharsAllowed, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has HTML text.
        /// If true, then Field.Value is, and always will be, a String which contains Markdown or HTML.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has HTML text; otherwise, <c>false</c>.
        /// </value>
        public bool HasHtmlText
        {
            get => _hasHtmlText;
            set => SetProperty(ref _hasHtmlText, value);
        }

        public TextFormats TextFormat
        {
            get => _textFormat;
            set
            {
                if (_textFormat != value)
                {
                    _textFormat = value;
                    OnPropertyChanged(nameof(TextFormat));
                }
            }
        }

        public ContentType ContentType
        {
            get => _contentType;
            set
            {
                if (_contentType != value)
                {
                    _contentType = value;

                    OnPropertyChanged(nameof(ContentType));

                    // Content actions are turned on only for content types that can be acted on:
                    // opening a URL, dialing or messaging a number, composing an email, or a
                    // timestamp.
                    if ((ContentType == ContentType.Url) || (ContentType == ContentType.PhoneNumber) || (ContentType == ContentType.Email) || (ContentType == ContentType.Timestamp))
                    {
                        AllowContentAction = true;
                    }
                    else
                    {
                        AllowContentAction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the given input is valid for the this field.
        /// </summary>
        /// <param name="input">The input to check.</param>
        /// <returns><c>true</c> if this instance [can accept input] the specified input; otherwise, <c>false</c>.</returns>
        public bool IsValidInput(string input)
        {
            if (input == null)
            {
                return false;
            }

            if (input.ContainsEmoji())
            {
                return false;
            }

            if (input.Length > MaxLength)
            {
                return false;
            }

            return true;
        }
    }
}
