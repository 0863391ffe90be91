/*
 * Text box whose content is edited only through a MaskedEditTextHelper built from a mask and the
 * view model's text. The character typed is captured from the window's CharacterReceived event and
 * applied when the key is released. There, arrows, Delete, Backspace and printable characters
 * become helper operations, and Update copies the helper's text, cursor and completeness back to
 * the control. The _alreadyHandled flag lets the TextChanged handler skip the control's own
 * writes.
 */
using System;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class MaskedTextBox : TextBox
    {
        /// <summary>
        /// Hides TextBox.Text as a separate dependency property; SetTextValue keeps it equal to the
        /// displayed text.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(MaskedTextBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(MaskedTextBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(
            "IsValid", typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty IsValidMaskProperty = DependencyProperty.Register(
            "IsValidMask", typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayMaskProperty = DependencyProperty.Register(
            "DisplayMask", typeof(string), typeof(MaskedTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Looked up on every access, so the XAML resources must define a Flyout under the
        /// ErrorFlyout key.
        /// </summary>
        private Flyout _flyout
        {
            get
            {
                return ((Flyout)this.Resources["ErrorFlyout"]);
            }
        }

        private MaskedEditTextHelper _maskedText;
        /// <summary>
        /// Set by the window's CharacterReceived handler and read on the next key-up; '\0' means no
        /// character is pending.
        /// </summary>
        private char _charReceived;
        /// <summary>
        /// True while the control writes its own text, so the TextChanged event that follows is not
        /// processed again.
        /// </summary>
        private bool _alreadyHandled;

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }

        public string Mask
        {
            get
            {
                return (string)GetValue(MaskProperty);
            }

            set
            {
                SetValue(MaskProperty, value);
            }
        }

        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty);
            }

            set
            {
                SetValue(IsValidProperty, value);
            }
        }

        public bool IsValidMask
        {
            get
            {
                return (bool)GetValue(IsValidMaskProperty);
            }

            set
            {
                SetValue(IsValidMaskProperty, value);
            }
        }

        private bool IsShiftKeyPressed
        {
            get
            {
                return Window.Current.CoreWindow.GetKeyState(VirtualKey.Shift) == CoreVirtualKeyStates.Down;
            }
        }

        public string DisplayMask
        {
            get
            {
                return (string)GetValue(DisplayMaskProperty);
            }

            set
            {
                SetValue(DisplayMaskProperty, value);
            }
        }

        public Action<CoreWindow, CharacterReceivedEventArgs> CharacterReceived { get; private set; }

        public MaskedTextBox()
        {
            InitializeComponent();
            Loaded += MaskedTextBox_Loaded;
            Unloaded += MaskedTextBox_Unloaded;
        }

        private void AttachEventListeners()
        {
            TextChanged += MaskedTextBox_TextChanged;
            // The subscription is on the whole window, so it is removed again when the control
            // unloads.
            Window.Current.CoreWindow.CharacterReceived += CoreWindow_CharacterReceived;
        }

        private void DetachEventListeners()
        {
            TextChanged -= MaskedTextBox_TextChanged;
            Window.Current.CoreWindow.CharacterReceived -= CoreWindow_CharacterReceived;
        }

        public void Load()
        {
            Initialize();
        }

        private void MaskedTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        private void MaskedTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            DetachEventListeners();
        }

        protected override void OnKeyDown(KeyRoutedEventArgs e)
        {
            // The base handler is not called, so the TextBox's own key-down editing does not run
            // and every edit goes through OnKeyUp.
            e.Handled = true;
        }

        protected override void OnKeyUp(KeyRoutedEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case VirtualKey.Left:
                        // Shift extends the selection one step left: start 3 with length 0 becomes
                        // start 2 with length 1. Without Shift the selection collapses.
                        PositionCursor(SelectionStart - 1, IsShiftKeyPressed ? SelectionLength + 1 : 0);
                        break;
                    case VirtualKey.Right:
                        // With Shift the selection shrinks from the left: start 2 with length 1
                        // becomes start 3 with length 0. A negative length is clamped to 0.
                        PositionCursor(SelectionStart + 1, IsShiftKeyPressed ? SelectionLength - 1 : 0);
                        break;
                    case VirtualKey.Delete:
                        _alreadyHandled = true;
                        // Delete removes the character at the cursor, so it is skipped at or past
                        // the mask's end.
                        if (SelectionStart < _maskedText.Mask.Length)
                        {
                            _maskedText.Delete(SelectionStart);
                        }

                        Update();
                        break;
                    case VirtualKey.Back:
                        _alreadyHandled = true;
                        if (SelectionStart > 0)
                        {
                            // Backspace removes the character before the cursor, so it does
                            // nothing at position 0.
                            _maskedText.Backspace(SelectionStart - 1);
                        }

                        Update();
                        break;
                    default:
                        // Any allowed character has a value of 30 or more
                        if (_charReceived >= 30)
                        {
                            _alreadyHandled = true;
                            // The flyout appears only when the helper rejects the character and
                            // supplies a non-empty message; Update runs either way.
                            if (!_maskedText.ChangeCharacter(SelectionStart, _charReceived) && !string.IsNullOrEmpty(_maskedText.ErrorMessage))
                            {
                                ShowFlyout(_maskedText.ErrorMessage);
                            }

                            Update();
                        }

                        break;
                }
            }
            finally
            {
                // Clearing the captured character keeps a later key that raises no
                // CharacterReceived event from reusing the previous character.
                _charReceived = '\0';
                e.Handled = true;
            }
        }

        private void Update()
        {
            // Callers set _alreadyHandled first, so the TextChanged event raised here is skipped.
            // The cursor then moves to the helper's insert position.
            SetTextValue(_maskedText.Text);
            PositionCursor(_maskedText.InsertPosition);
            IsValid = _maskedText.IsComplete;
        }

        private void Initialize()
        {
            var dataContext = DataContext as LongTextUserControlViewModel;
            if (dataContext == null)
            {
                return;
            }

            // Detaching first keeps a single subscription when both Load and the Loaded event call
            // Initialize.
            DetachEventListeners();

            Mask = dataContext.MaskFormat;
            Text = dataContext.Text;

            Setup();
            AttachEventListeners();
        }

        private void Setup()
        {
            _alreadyHandled = true; //This is to avoid txtChanged event to be raised from SetTextValue
            // The helper is rebuilt from the current Mask and Text, and mask validity,
            // completeness and the display mask are read back from it.
            _maskedText = new MaskedEditTextHelper(Mask, Text);

            SetTextValue(_maskedText.Text);
            IsValidMask = _maskedText.IsValidMask;
            IsValid = _maskedText.IsComplete;
            DisplayMask = _maskedText.DisplayMask;
            _alreadyHandled = false;
        }

        private void SetTextValue(string newValue)
        {
            base.Text = newValue;
            Text = newValue;
        }

        private void PositionCursor(int position)
        {
            PositionCursor(position, 0);
        }

        private void PositionCursor(int position, int selectionLength)
        {
            // Positions outside 0 to the text length are ignored; for example, Left at position 0
            // asks for -1 and the cursor stays put.
            if (position >= 0 && position <= this._maskedText.Text.Length)
            {
                SelectionStart = position;
                SelectionLength = selectionLength < 0 ? 0 : selectionLength;
            }    
        }

        private void MaskedTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_alreadyHandled)
            {
                _alreadyHandled = true;

                // An emptied box is refilled with the display mask, so clearing the text restores
                // the placeholders.
                if (base.Text.Length == 0)
                {
                    this._maskedText.Paste(0, _maskedText.Mask.Length, _maskedText.DisplayMask);
                }
                else
                {
                    // Any other outside change, such as a paste, is re-applied through the helper
                    // over the whole mask length.
                    this._maskedText.Paste(0, _maskedText.Mask.Length, base.Text);
                }

                SetTextValue(_maskedText.Text);
                PositionCursor(0);
            }

            _alreadyHandled = false;
        }

        private void CoreWindow_CharacterReceived(CoreWindow sender, CharacterReceivedEventArgs args)
        {
            _charReceived = (char)args.KeyCode;
        }

        private void ShowFlyout(string message)
        {
            ErrorMessage.Text = message;
            // Show and hide are dispatched to the UI thread at idle priority. The task is not
            // awaited, so the key-up returns at once and the flyout closes after about 800 ms.
            Task.Run(async () =>
            {
                await Dispatcher.RunIdleAsync(args => { _flyout.ShowAt(Textbox); });
                await Task.Delay(TimeSpan.FromMilliseconds(800));
                await Dispatcher.RunIdleAsync(args => { _flyout.Hide(); });
            });
        }
    }
}
