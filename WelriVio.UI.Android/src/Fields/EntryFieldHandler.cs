/*
 * Binds a Field model to an Android edit text and keeps both in step. The constructor builds a
 * FrameLayout with the edit text (masked when a TextField has a mask) and, for phone, email and
 * URL fields, a leading button that calls, mails or opens a link. Typed text flows TextChanged,
 * UpdateFieldValue, TryParseText into Field.Value; model changes flow OnFieldValueChanged,
 * UpdateText back to the view, with two flags stopping each echo. Focus changes swap editing and
 * display text, toggle the keyboard, and add a toolbar scan item or a trailing clear/scan button.
 * OnAttachEvents wires events; OnDetachEvents must undo them.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Model;
using WelriVio.Utility;
using static Android.Views.View;
using static WelriVio.UI.Helpers.ImageHelper;
using static WelriVio.Utility.AppLauncher;
using Colors = WelriVio.UI.Resource.Color;
using Drawables = WelriVio.UI.Resource.Drawable;
using Field = WelriVio.UI.Fields.Field;
using Id = WelriVio.UI.Resource.Id;
using Orientation = WelriVio.Utility.Orientation;
using PopupMenu = Android.Widget.PopupMenu;
using Style = WelriVio.UI.Resource.Style;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelriVio.UI.Fields
{
    partial class EntryFieldHandler : FieldTypeHandler
    {
        public UmaEditText View => _editField;

        /// <summary>
        /// The setter stores the requested type in _inputType but applies 0, meaning no keyboard
        /// input, while the field is read-only, so the stored value survives read-only periods.
        /// </summary>
        protected InputTypes InputType
        {
            get => _inputType;
            set
            {
                _inputType = value;

                if (View is not null)
                {
                    View.InputType = Field.ActualIsReadOnly ? 0 : _inputType;
                }
            }
        }

        /// <summary>
        /// Shared by every instance and filled on the first construction (4 dp and 12 dp converted
        /// to pixels); a value of 0 means not yet computed.
        /// </summary>
        private static int _pixelPadding;
        private static int _pixelPaddingEditing;

        private InputTypes _inputType;

        /// <summary>
        /// Re-entrancy guards: _updatingFieldValue is set while view text is being written into
        /// Field.Value, _updatingViewValue while Field.Value is being written into the view, so
        /// each direction skips the echo from the other.
        /// </summary>
        private bool _updatingFieldValue;
        private bool _updatingViewValue;
        /// <summary>
        /// Mirrors the edit text's focus and decides whether UpdateText shows editing text or
        /// display text.
        /// </summary>
        private bool _editing;
        /// <summary>
        /// Set by a touch and cleared when a focus gain uses it to show the keyboard.
        /// </summary>
        private bool _userTapped;

        /// <summary>
        /// 40 dp in pixels: size of the leading action button, the start margin given to the edit
        /// text, and part of the end padding reserved for the trailing button.
        /// </summary>
        private int _widthOfActionButton;

        /// <summary>
        /// Read once per instance at construction; later changes to the barcode service are not
        /// seen through this flag.
        /// </summary>
        private bool _isBarcodeEnabled = PlatformServices.BarcodeService is not null;

        private UmaEditText _editField;
        private FrameLayout _editFieldContainer;
        /// <summary>
        /// Leading button for call, mail or link; only created for phone, email or URL fields that
        /// allow content actions.
        /// </summary>
        private AppCompatImageButton _actionButton;
        /// <summary>
        /// Trailing clear/scan button, created lazily by AddActionButtonToField and hidden on every
        /// focus change.
        /// </summary>
        private AppCompatImageButton _fieldActionButton;
        private Field _field;
        private Drawable _icon;
        private Drawable _barcodeIcon;
        private Context _context;
        /// <summary>
        /// Scan item placed in a dialog toolbar while editing; _toolbar and _dialog are looked up
        /// again on each focus change.
        /// </summary>
        private ActionMenuItem _barcodeMenuItem;
        private Toolbar _toolbar;
        private PopupMenu _popUpMenu;
        private UmaActivity _activity;
        private AppCompatDialogFragment _dialog;

        /// <summary>
        /// Order matters: the edit text must exist before SetUpInputType, which sets filters on
        /// View, and the container must be filled before SetContentView; the closing calls push the
        /// current value, hint, read-only look and barcode IME options into the new view.
        /// </summary>
        public EntryFieldHandler(Context context, Field field) : base(context, field)
        {
            _context = context;

            if (_pixelPadding == 0)
            {
                _pixelPadding = (int)DisplayHelper.ConvertDpToPixel(4, context);
                _pixelPaddingEditing = (int)DisplayHelper.ConvertDpToPixel(12, context);
            }

            _editFieldContainer = new FrameLayout(context)
            {
                LayoutParameters = new FrameLayout.LayoutParams(
                    LayoutParams.MatchParent,
                    LayoutParams.WrapContent)
            };
            _editFieldContainer.SetPadding(_pixelPadding, 0, _pixelPadding, 0);

            // Fields with a mask get a MaskedEditText that receives the mask and the
            // accented-character setting; all others use a plain UmaEditText.
            if (field is TextField textField && !string.IsNullOrEmpty(textField.MaskFormat))
            {
                _editField = new MaskedEditText(
                    context, null, Resource.Attribute.fieldMaterialOutlinedViewStyle)
                {
                    LayoutParameters = new FrameLayout.LayoutParams(
                        LayoutParams.MatchParent,
                        LayoutParams.WrapContent),
                    Mask = textField.MaskFormat,
                    AccentedCharsAllowed = textField.AccentedCharsAllowed
                };
            }
            else
            {
                _editField = new UmaEditText(context, null, Resource.Attribute.fieldMaterialOutlinedViewStyle)
                {
                    LayoutParameters = new FrameLayout.LayoutParams(
                        LayoutParams.MatchParent,
                        LayoutParams.WrapContent)
                };
            }

            _widthOfActionButton = (int)DisplayHelper.ConvertDpToPixel(40, context);
            SetUpInputType();

            _field = field;

            _editField.SetAutomationIdentifier(AutomationIdentifiers.Field(field));

            _editField.SetTextAppearance(Style.FieldStyle_OpenSansFont);

            if (_field is not null)
            {
                var textField1 = _field as TextField;
                if (textField1 is not null)
                {
                    if (textField1.ContentType == ContentType.PhoneNumber ||
                        textField1.ContentType == ContentType.Email ||
                        textField1.ContentType == ContentType.Url)
                    {
                        if (_field.AllowContentAction)
                        {
                            // The leading button is 40 dp square and sits at the start; the edit
                            // text gets the same start margin so the two do not overlap.
                            _actionButton = new AppCompatImageButton(
                                context,
                                null,
                                Resource.Attribute.borderlessButtonStyle)
                            {
                                LayoutParameters = new FrameLayout.LayoutParams(
                                    _widthOfActionButton,
                                    _widthOfActionButton)
                            };
                            (_actionButton.LayoutParameters as FrameLayout.LayoutParams).Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
                            // Subscribed here as well as in OnAttachEvents, which removes before
                            // adding so only one handler stays.
                            _actionButton.Click += ActionButtonClick;

                            _actionButton.SetAutomationIdentifier(AutomationIdentifiers.FieldActionButton(Field));
                            _actionButton.SetPaddingRelative(10, 10, 10, 10);

                            var layoutParams = (FrameLayout.LayoutParams)_editField.LayoutParameters;
                            layoutParams.Gravity = GravityFlags.CenterVertical | GravityFlags.End;
                            layoutParams.MarginStart = _widthOfActionButton;
                            _editField.LayoutParameters = layoutParams;
                        }
                    }
                }

                // Icon chosen by content type; other types leave _icon unset and the tint step
                // below is skipped.
                switch (textField1?.ContentType)
                {
                    case ContentType.PhoneNumber:
                        TryGetDrawable(out _icon, context, Drawables.ic_call);
                        break;
                    case ContentType.Email:
                        TryGetDrawable(out _icon, context, Drawables.ic_mail);
                        break;
                    case ContentType.Url:
                        TryGetDrawable(out _icon, context, Drawables.ic_globe);
                        break;
                }

                // Starts grey; EnableActionButton turns it blue when the field already has a value
                // and content actions are allowed.
                if (_icon is not null && _actionButton is not null)
                {
                    _actionButton.SetImageDrawable(_icon);
                    _actionButton.SetColorFilter(new Color(
                        ContextCompat.GetColor(context, Colors.WeltadorGrayMedium)));

                    if (field.HasValue)
                    {
                        EnableActionButton();
                    }
                }

                // Sets the initial enabled state from whether the field has a value.
                if (_field.AllowContentAction && _field.HasValue)
                {
                    EnableActionButton();
                }
                else
                {
                    DisableActionButton();
                }
            }

            _editFieldContainer.AddView(_editField);

            if (_actionButton is not null)
            {
                _editFieldContainer.AddView(_actionButton);
            }

            SetContentView(_editFieldContainer);

            IsClickable = true;

            UpdateFieldBackground();
            // Writes the current value into the text, so it must come after the edit text is in
            // place.
            OnFieldValueChanged();
            UpdatePlaceholderText();
            UpdateReadOnlyState();
            ConfigureBarcodeSettings();
        }

        /// <summary>
        /// Registered through WeakEventManager in OnAttachEvents; only IsValid changes are acted
        /// on, by redrawing the validation outline.
        /// </summary>
        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Field is not null)
            {
                if (e.PropertyName == nameof(Field.IsValid))
                {
                    ValidateField();
                }
            }
        }

        protected override void OnAttachEvents()
        {
            base.OnAttachEvents();

            // Captured on attach; focus requests, the phone permission check, dialog lookup and
            // the trailing button all rely on it being set here.
            _activity = View.GetCurrentActivity() as UmaActivity;

            View.Touch += View_Touched;
            View.TextChanged += View_TextChanged;
            View.FocusChange += View_FocusChange;
            View.EditorAction += View_EditorAction;
            View.KeyPress += View_KeyPress;

            Field.FocusRequested += Field_FocusRequested;

            if (_actionButton is not null)
            {
                // Remove before add so the constructor's subscription and repeated attaches leave
                // exactly one handler.
                _actionButton.Click -= ActionButtonClick;
                _actionButton.Click += ActionButtonClick;
            }

            if (_field is not null)
            {
                WeakEventManager.AddHandler<Field, PropertyChangedEventArgs>(
                    _field, nameof(Field.PropertyChanged), Field_PropertyChanged);
            }
        }

        /// <summary>
        /// Undoes OnAttachEvents and also drops handlers on the popup menu and dialog toolbar,
        /// which are hooked lazily elsewhere.
        /// </summary>
        protected override void OnDetachEvents()
        {
            base.OnDetachEvents();

            View.Touch -= View_Touched;
            View.TextChanged -= View_TextChanged;
            View.FocusChange -= View_FocusChange;
            View.EditorAction -= View_EditorAction;
            View.KeyPress -= View_KeyPress;

            if (_actionButton is not null)
            {
                _actionButton.Click -= ActionButtonClick;
            }

            if (_popUpMenu is not null)
            {
                _popUpMenu.MenuItemClick -= PopUp_MenuItemClick;
            }

            if (_toolbar is not null)
            {
                _toolbar.MenuItemClick -= Toolbar_OnMenuItemClick;
            }

            Field.FocusRequested -= Field_FocusRequested;

            if (_field is not null)
            {
                WeakEventManager.RemoveHandler<Field, PropertyChangedEventArgs>(
                    _field, nameof(Field.PropertyChanged), Field_PropertyChanged);
            }
        }

        private void View_Touched(object sender, TouchEventArgs e)
        {
            // Leaves the touch unhandled so normal editing still happens; the flag lets the next
            // focus gain open the keyboard.
            e.Handled = false;
            _userTapped = true;
        }

        /// <summary>
        /// Done or Next ends the interaction on the field; the action is left unhandled in every
        /// case so the default IME behaviour, such as moving to the next view, still runs.
        /// </summary>
        private void View_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (sender is UmaEditText)
            {
                if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Next)
                {
                    e.Handled = false;
                    Field?.NotifyInteractionFinished();
                    return;
                }
            }
            e.Handled = false;
            return;
        }

        /// <summary>
        /// On key-up of Enter or of raw key code 160, the current text plus a newline is reported
        /// as scanned and the key is consumed, so no newline is typed; all other keys pass through.
        /// </summary>
        private void View_KeyPress(object sender, KeyEventArgs e)
        {
            if (sender is UmaEditText editText)
            {
                if (e.Event.Action == KeyEventActions.Up)
                {
                    if (e.KeyCode == Keycode.Enter || (int)e.KeyCode == 160)
                    {
                        e.Handled = true;
                        Field?.NotifyTextScanned(editText.Text + System.Environment.NewLine);
                        return;
                    }
                }
            }
            e.Handled = false;
            return;

        }

        /// <summary>
        /// Waits 80 ms off the UI thread, then requests focus on it; Field.IsFocused is set only if
        /// the request succeeds. Needs _activity from OnAttachEvents.
        /// </summary>
        private async void Field_FocusRequested(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                await Task.Delay(80);
                _activity.RunOnUiThread(() => 
                {
                    if (View.RequestFocus())
                    {
                        Field.IsFocused = true;
                    }
                });
            });
        }

        private void ConfigureBarcodeSettings()
        {
            // Only EntryFields with barcode enabled and a barcode service present get the scanner
            // IME options.
            if (Field is EntryField entryField && entryField.BarcodeEnabled && PlatformServices.BarcodeService is not null)
            {
                SetImeOptionsForBarcodeScanning();
            }
        }

        private void SetImeOptionsForBarcodeScanning()
        {
            // In portrait the IME action moves to the next view and full-screen extract mode is
            // turned off; landscape keeps the defaults.
            if (DeviceInfo.Orientation == Orientation.Portrait)
            {
                View.ImeOptions = ImeAction.ImeFlagNavigateNext | ImeAction.NoExtractUi;
            }
        }

        private void Toolbar_OnMenuItemClick(object o, Toolbar.MenuItemClickEventArgs menuItemClickEventArgs)
        {
            var menuItem = menuItemClickEventArgs.Item;

            // Matches the clicked toolbar item by id against the scan item and runs its OnSelected
            // delegate, which is OnBarcodeMenuItemClicked.
            if (menuItem.ItemId == _barcodeMenuItem?.Id)
            {
                _barcodeMenuItem.OnSelected(_barcodeMenuItem, menuItem);
            }
        }

        private async void OnBarcodeMenuItemClicked(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            await ScanBarcodeAsync();
        }

        /// <summary>
        /// A null or empty scan leaves the text alone. Otherwise setting Text fires TextChanged,
        /// which parses it into Field.Value, the caret moves to the end and the field is told of
        /// the scan. The toolbar item is removed only if focus has already left.
        /// </summary>
        private async Task ScanBarcodeAsync()
        {
            var scannedText = await PlatformServices.BarcodeService.ScanTextAsync();

            if (!string.IsNullOrEmpty(scannedText))
            {
                _editField.Text = scannedText;
                _editField.SetSelection(_editField.Text.Length);

                Field.NotifyTextScanned(scannedText);
            }

            if (_toolbar is not null)
            {
                RemoveBarcodeMenuItem();
            }
        }

        /// <summary>
        /// The trailing button clears the field when it has a non-empty value, and otherwise scans
        /// when a barcode service exists.
        /// </summary>
        private async void FieldActionButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_field?.Value?.ToString()))
            {
                _field.Value = null;
            }
            else
            {
                if (_isBarcodeEnabled)
                {
                    await ScanBarcodeAsync();
                }
            }
        }

        /// <summary>
        /// Phone fields open a Call/Text menu only when ReadPhoneState is granted, otherwise dial
        /// directly; email and URL launch with the display text, while phone uses the raw value.
        /// </summary>
        private void ActionButtonClick(object sender, EventArgs e)
        {
            if (_field is not null)
            {
                if (_field is TextField textField)
                {
                    switch (textField.ContentType)
                    {
                        case ContentType.PhoneNumber:
                            var phoneMethod = GetPhoneMethods();

                            if (phoneMethod == PhoneMethods.Both)
                            {
                                ShowPhoneActionsMenu();
                            }
                            else
                            {
                                LaunchPhoneAction(phoneMethod);
                            }
                            break;
                        case ContentType.Email:
                            AppLauncher.CommMethodLaunch(View.Context, AppLauncher.CommMethod.Email, GetTextFromFieldValue());
                            break;
                        case ContentType.Url:
                            AppLauncher.CommMethodLaunch(View.Context, AppLauncher.CommMethod.Link, GetTextFromFieldValue());
                            break;
                    }
                }
            }
        }

        private PhoneMethods GetPhoneMethods()
        {
            var hasPhoneStatePermission = DevicePermissions.TryGetMultiplePermissions(
                _activity,
                new string[] { Android.Manifest.Permission.ReadPhoneState }
            );
            // Granted ReadPhoneState yields Both, which shows the menu; otherwise only Dialer.
            return hasPhoneStatePermission ? PhoneMethods.Both : PhoneMethods.Dialer;
        }

        /// <summary>
        /// Skips writing text back when the change came from the view itself (_updatingFieldValue),
        /// and sets _updatingViewValue so the TextChanged fired by UpdateText does not write into
        /// the field again. The trailing button icon is refreshed in both cases.
        /// </summary>
        public override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();

            if (!_updatingFieldValue)
            {
                try
                {
                    _updatingViewValue = true;

                    UpdateText();
                }
                finally
                {
                    _updatingViewValue = false;
                }
            }
            if (_fieldActionButton is not null)
            {
                SetFieldActionButtonDrawable(_isBarcodeEnabled);
            }
        }

        /// <summary>
        /// Enables and tints blue only when content actions are allowed and a value exists; the
        /// trailing button's end margin becomes a tenth of the edit height, e.g. 12 px for a 120 px
        /// field.
        /// </summary>
        private void EnableActionButton()
        {
            if (_actionButton is not null && _field is not null)
            {
                if (_field.AllowContentAction && _field.HasValue)
                {
                    _actionButton.Enabled = true;
                    _actionButton.SetColorFilter(new Color(
                        ContextCompat.GetColor(_context, Colors.WeltadorBlue)));

                    if (_fieldActionButton is not null)
                    {
                        var layoutParams = (FrameLayout.LayoutParams)_fieldActionButton.LayoutParameters;
                        layoutParams.MarginEnd = (int)Math.Round(_editField.Height * 0.1);
                        _fieldActionButton.LayoutParameters = layoutParams;
                    }
                }
            }
        }
        /// <summary>
        /// Disables and greys the button only while the field has no value; with a value it is left
        /// unchanged.
        /// </summary>
        private void DisableActionButton()
        {
            if (_actionButton is not null)
            {
                if (!_field.HasValue)
                {
                    _actionButton.Enabled = false;
                    _actionButton.SetColorFilter(new Color(
                        ContextCompat.GetColor(_context, Colors.WeltadorGrayMedium)));

                    if (_fieldActionButton is not null)
                    {
                        var layoutParams = (FrameLayout.LayoutParams)_fieldActionButton.LayoutParameters;
                        layoutParams.MarginEnd = (int)Math.Round(_editField.Height * 0.1);
                        _fieldActionButton.LayoutParameters = layoutParams;
                    }
                }
            }
        }

        /// <summary>
        /// While focused the editing form is shown, otherwise the formatted display form.
        /// </summary>
        private void UpdateText()
        {
            if (_editing && _field is not null)
            {
                View.Text = GetEditingTextFromFieldValue();
            }
            else
            {
                View.Text = GetTextFromFieldValue();
            }
        }

        /// <summary>
        /// Maps content type to keyboard class and flags, then installs filters. Android runs
        /// filters in array order, each seeing the previous one's output, so for upper and lower
        /// case the case change and length cap happen before EntryInputFilter checks parsing, while
        /// the default puts parsing first. Number and PhoneNumber both use the phone keyboard.
        /// </summary>
        private void SetUpInputType()
        {
            if (Field is TextField tf)
            {
                var inputType = InputTypes.ClassText;

                switch (tf.ContentType)
                {
                    case ContentType.Word:
                        inputType = InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
                        break;

                    case ContentType.Paragraph:
                        inputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
                        break;

                    case ContentType.Email:
                        inputType = InputTypes.TextVariationEmailAddress | InputTypes.ClassText;
                        break;

                    case ContentType.Name:
                        inputType = InputTypes.ClassText | InputTypes.TextFlagCapWords;
                        break;

                    case ContentType.Url:
                        inputType = InputTypes.ClassText | InputTypes.TextVariationUri;
                        break;

                    case ContentType.PhoneNumber:
                    case ContentType.Number:
                        inputType = InputTypes.ClassPhone;
                        break;

                    case ContentType.Password:
                        inputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                        break;
                }

                switch (tf.TextFormat)
                {
                    case TextFormats.Uppercase:
                        inputType |= InputTypes.TextFlagCapCharacters;
                        InputType = inputType;
                        View.SetFilters(new IInputFilter[] { new InputFilterAllCaps(), new InputFilterLengthFilter(tf.MaxLength), new EntryInputFilter(this) });
                        break;
                    case TextFormats.Lowercase:
                        InputType = inputType;
                        View.SetFilters(new IInputFilter[] { new InputFilterAllLowerCase(), new InputFilterLengthFilter(tf.MaxLength), new EntryInputFilter(this) });
                        break;
                    default:
                        // Word fields get the visible-password variation on top of the
                        // no-suggestions flag.
                        if (tf.ContentType == ContentType.Word)
                        {
                            inputType |= InputTypes.TextVariationVisiblePassword;
                        }
                        InputType = inputType;
                        View.SetFilters(new IInputFilter[] { new EntryInputFilter(this), new InputFilterLengthFilter(tf.MaxLength) });
                        break;
                }
            }
            else
            {
                // Fields that are not TextFields get plain text, no suggestions, no length cap and
                // only the parse filter.
                InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword | InputTypes.TextFlagNoSuggestions;
                View.SetFilters(new IInputFilter[] { new EntryInputFilter(this) });
            }
        }

        /// <summary>
        /// Read-only changes refresh background, input and hint; required changes refresh only the
        /// hint.
        /// </summary>
        public override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Field.ActualIsReadOnly):
                    {
                        UpdateFieldBackground();
                        UpdateReadOnlyState();
                        UpdatePlaceholderText();

                        break;
                    }
                case nameof(Field.ActualIsRequired):
                    {
                        UpdatePlaceholderText();

                        break;
                    }
            }
        }

        /// <summary>
        /// Public access to the same two text forms UpdateText picks between.
        /// </summary>
        public string GetTextForTextField(bool editing)
        {
            if(editing)
            {
                return GetEditingTextFromFieldValue();
            }
            else
            {
                return GetTextFromFieldValue();
            }
        }

        private void UpdateFieldBackground()
        {
            // Any of the three read-only flags gives a flat background from the granite token
            // instead of the outlined selector.
            if (Field.ActualIsReadOnly || Field.IsReadOnly || Field.ProfileIsReadOnly == true)
            {
                _editField.SetBackgroundColor(UmaColor.FromGraniteToken("granite-color-background").ToUIColor());
            }
            else
            {
                _editField.SetBackgroundDrawable(ContextCompat.GetDrawable(_editField.Context, Drawables.material_outline_edit_text_selector));
            }
        }

        private void UpdatePlaceholderText()
        {
            // Required wins over read-only; a read-only field that is not required shows the None
            // hint, otherwise no hint.
            if (Field.ActualIsRequired)
            {
                View.Hint = Strings.Required;
            }
            else if (Field.ActualIsReadOnly)
            {
                View.Hint = Strings.None;
            }
            else
            {
                View.Hint = null;
            }
        }

        public void ValidateField()
        {

            // Only required fields switch between the normal outline and the validation drawable;
            // others keep their background.
            if (Field.ActualIsRequired)
            {
                if (Field.IsValid)
                {
                    _editField.SetBackgroundDrawable(ContextCompat.GetDrawable(_editField.Context, Drawables.material_outline_edit_text_selector));
                }
                else
                {
                    _editField.SetBackgroundDrawable(ContextCompat.GetDrawable(_editField.Context, Drawables.field_validation));
                }
            }
        }

        private void View_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Every text change, including ones made in code, goes here; the guard flags inside
            // decide whether it reaches the field.
            UpdateFieldValue();
        }

        private void View_FocusChange(object sender, FocusChangeEventArgs focusChangeEventArgs)
        {
            // Runs on both gaining and losing focus. Any visible trailing button is hidden and its
            // click unsubscribed, since AddActionButtonToField subscribes again each time it shows
            // it.
            if (_fieldActionButton?.Visibility == ViewStates.Visible)
            {
                _fieldActionButton.Click -= FieldActionButtonClick;
                _fieldActionButton.Visibility = ViewStates.Gone;
            }

            _editing = focusChangeEventArgs.HasFocus;

            UpdateText();

            // Validation is deferred while the user types and resumes on focus loss.
            Field.DeferValidation = _editing;
            Field.IsFocused = _editing;

            EntryField entryField = Field as EntryField;

            var inputMethodManager = (InputMethodManager)View.Context.GetSystemService(Context.InputMethodService);

            // The keyboard is shown only when focused, editable, an EntryField, and either tapped
            // or set to show on focus; in every other case it is hidden.
            if (_editing && !Field.ActualIsReadOnly && entryField is not null && (_userTapped || entryField.ShowSoftKeyboardOnFocus))
            {
                _userTapped = false;
                inputMethodManager.ShowSoftInput(View, ShowFlags.Implicit);
            }
            else
            {
                inputMethodManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
            }

            if (_editing)
            {
                _editField.Text = GetEditingTextFromFieldValue();
            }
            else
            {
                // Losing focus marks the interaction as finished.
                Field?.NotifyInteractionFinished();
            }

            // With a barcode service and barcode enabled, a dialog with a toolbar gets a scan item
            // in the toolbar; without a dialog the trailing button is used instead.
            if (entryField is not null && entryField.BarcodeEnabled && PlatformServices.BarcodeService is not null)
            {
                _dialog = _activity?.GetCurrentDialog();
                if (_dialog is not null )
                {
                    _toolbar = _dialog.View?.FindViewById<Toolbar>(Resource.Id.Toolbar);

                    if (_toolbar is not null)
                    {
                        _toolbar.MenuItemClick -= Toolbar_OnMenuItemClick;
                        _toolbar.MenuItemClick += Toolbar_OnMenuItemClick;

                        // Any previous item is removed first (only when focus has left), then a
                        // new one is built each time; it is added only while editing an editable
                        // field.
                        RemoveBarcodeMenuItem();

                        _barcodeMenuItem = new ActionMenuItem(Strings.Scan)
                        {
                            Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Drawables.ic_barcode),
                            ShowAsAction = ShowAsAction.Always,
                            TintColor = Colors.WeltadorWhite,
                            ShouldTint = true,
                            IsHeaderText = true,
                            OnSelected = OnBarcodeMenuItemClicked,
                            AutomationIdentifier = AutomationIdentifiers.BarcodeSearchButton(Field),
                        };

                        if (_editing && !Field.ActualIsReadOnly)
                        {
                            _toolbar.Menu.Add(_barcodeMenuItem);
                        }
                    }
                }
                else if (_activity is not null)
                {
                    if (_editing && !Field.ActualIsReadOnly)
                    {
                        AddActionButtonToField();
                    }
                }
            }
            else if (entryField is not null && !_isBarcodeEnabled && _activity is not null)
            {
                if (_editing && !Field.ActualIsReadOnly)
                {
                    AddActionButtonToField();
                }
            }
        }

        private void RemoveBarcodeMenuItem()
        {
            // Removes the scan item only after focus is lost; while editing it stays.
            if (!_editing && _barcodeMenuItem != null)
            {
                _toolbar.Menu.RemoveItem(_barcodeMenuItem.Id);
            }
        }

        /// <summary>
        /// Read-only fields never take text. Empty text clears the value to null; text that
        /// TryParseText rejects leaves the old value. The leading button state is refreshed even
        /// when the write was skipped.
        /// </summary>
        private void UpdateFieldValue()
        {
            if (!Field.ActualIsReadOnly)
            {
                if (!_updatingViewValue)
                {
                    try
                    {
                        _updatingFieldValue = true;

                        if (string.IsNullOrEmpty(View.Text))
                        {
                            Field.Value = null;                            
                        }
                        else
                        {                            
                            if (TryParseText(View.Text, out object value))
                            {
                                Field.Value = value;
                            }
                        }
                    }
                    finally
                    {
                        _updatingFieldValue = false;
                    }
                }
            }

            if (Field.HasValue)
            {
                EnableActionButton();
            }
            else
            {
                DisableActionButton();
            }
        }

        /// <summary>
        /// Tapping the row focuses the edit text and asks for the keyboard unless read-only.
        /// </summary>
        public override void OnClick()
        {
            base.OnClick();

            if (!Field.ActualIsReadOnly)
            {
                View.RequestFocusFromTouch();
                var inputMethodManager = (InputMethodManager)View.Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.ShowSoftInput(View, ShowFlags.Implicit);
            }
        }
        /// <summary>
        /// Hook applied by EntryInputFilter to each inserted slice; the base returns it unchanged.
        /// </summary>
        public virtual string ParseInput(string input)
        {
            return input;
        }

        /// <summary>
        /// Used both to vet edits in EntryInputFilter and to turn text into Field.Value; the base
        /// accepts any text as a string.
        /// </summary>
        public virtual bool TryParseText(string text, out object value)
        {
            value = text;
            return true;
        }

        /// <summary>
        /// Base editing text equals display text; subclasses can show a different form while
        /// focused.
        /// </summary>
        protected virtual string GetEditingTextFromFieldValue()
        {
            return GetTextFromFieldValue();
        }

        protected virtual string GetTextFromFieldValue()
        {
            return Field.FormatValue(Field.Value);
        }

        /// <summary>
        /// Casts the raw value to string; Both and other values do nothing here.
        /// </summary>
        private void LaunchPhoneAction(PhoneMethods method)
        {
            switch (method)
            {
                case PhoneMethods.Dialer:
                    AppLauncher.CommMethodLaunch(View.Context, AppLauncher.CommMethod.Call, (string)Field.Value);
                    break;
                case PhoneMethods.SMS:
                    AppLauncher.CommMethodLaunch(View.Context, AppLauncher.CommMethod.Sms, (string)Field.Value);
                    break;
            }
        }

        /// <summary>
        /// Each call builds a new popup anchored at the edit text. Reflection reaches the private
        /// mPopup helper and calls setForceShowIcon so item icons appear. Order 1 and 2 are cast
        /// back to PhoneMethods in PopUp_MenuItemClick, so they must equal the Dialer and SMS
        /// values.
        /// </summary>
        private void ShowPhoneActionsMenu()
        {
            _popUpMenu = new PopupMenu(View.Context, _editField, GravityFlags.Start);
            var popup = _popUpMenu.Class.GetDeclaredField("mPopup");
            popup.Accessible = true;
            var menu = popup.Get(_popUpMenu);
            menu.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type).Invoke(menu, true);
            var phoneMenuItem = new ActionMenuItem(Strings.Phone)
            {
                Icon = new UmaImageView(Application.Context, IconUtils.Phone, Android.Graphics.Color.White).ToDrawable(32, 32),
                ShowAsAction = ShowAsAction.Always,
                ShouldTint = true,
                Order = 1,
                AutomationIdentifier = AutomationIdentifiers.PhoneButton,
            };

            var messageMenuItem = new ActionMenuItem(Strings.TextMessage)
            {
                Icon = new UmaImageView(Application.Context, IconUtils.Conversation, Android.Graphics.Color.White).ToDrawable(32, 32),
                ShowAsAction = ShowAsAction.Always,
                ShouldTint = true,
                Order = 2,
                AutomationIdentifier = AutomationIdentifiers.TextMessageButton,
            };

            _popUpMenu.Menu.Add(phoneMenuItem);
            _popUpMenu.Menu.Add(messageMenuItem);
            _popUpMenu.MenuItemClick += PopUp_MenuItemClick;
            _popUpMenu.Show();
        }

        private void PopUp_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // The item's Order encodes the chosen PhoneMethods value.
            var order = (PhoneMethods?)e.Item?.Order;
            if (order.HasValue)
            {
                LaunchPhoneAction(order.Value);
            }
        }
        /// <summary>
        /// The button and the edit text's padding are set up once; later calls only reposition and
        /// show it. Sizes follow the edit height: for 120 px, padding is 12 px, button width 96 px,
        /// and the edit text's end padding becomes 40 dp plus 12 px so text stays clear of it.
        /// </summary>
        private void AddActionButtonToField()
        {
            var paddingSpace = (int)Math.Round(_editField.Height * 0.1);

            if (_fieldActionButton is null)
            {
                _fieldActionButton = new AppCompatImageButton(
                    _activity,
                    null,
                    Resource.Attribute.buttonStyle)
                {
                    LayoutParameters = new LinearLayout.LayoutParams((int)Math.Round(_editField.Height * 0.8), LayoutParams.WrapContent)
                };

                _editField.SetPaddingRelative(
                    _editField.PaddingStart,
                    _editField.PaddingTop,
                    _widthOfActionButton + paddingSpace,
                    _editField.PaddingBottom
                    );

                SetFieldActionButtonDrawable(_isBarcodeEnabled);

                _editFieldContainer.AddView(_fieldActionButton);
            }

            FrameLayout.LayoutParams barcodeLayout = (FrameLayout.LayoutParams)_fieldActionButton.LayoutParameters;

            BarcodeButtonPositioning(barcodeLayout, paddingSpace);

            // Subscribed on every call; View_FocusChange unsubscribes before the next call so one
            // handler remains.
            _fieldActionButton.Click += FieldActionButtonClick;
            _fieldActionButton.Visibility = ViewStates.Visible;

            DisplayHelper.SetPaddingRelativeDp(_fieldActionButton, 5, 5, 5, 5);

            // With the leading button visible, the end margin is set again to a tenth of the edit
            // height.
            if (_actionButton?.Visibility == ViewStates.Visible && _fieldActionButton is not null)
            {
                barcodeLayout.MarginEnd = (int)Math.Round(_editField.Height * 0.1);
                _fieldActionButton.LayoutParameters = barcodeLayout;
            }
        }

        /// <summary>
        /// Three states: a close icon when the field has a value, a black-tinted barcode icon when
        /// scanning is possible and no value exists, otherwise no image or background.
        /// </summary>
        private void SetFieldActionButtonDrawable(bool isBarcodeEnabled)
        {
            if (!string.IsNullOrEmpty(_field?.Value?.ToString()))
            {
                _fieldActionButton.SetImageDrawable(new UmaImageView(_context, IconUtils.Close).ToDrawable(8, 8));
                _fieldActionButton.SetBackgroundDrawable(ContextCompat.GetDrawable(_activity, Drawables.close_button));
            }
            else if (isBarcodeEnabled && TryGetDrawable(out _barcodeIcon, _activity, Drawables.ic_barcode))
            {
                _fieldActionButton.SetImageDrawable(_barcodeIcon);
                _fieldActionButton.SetBackgroundDrawable(ContextCompat.GetDrawable(_activity, Drawables.barcode_button));
                _fieldActionButton.SetColorFilter(new Color(ContextCompat.GetColor(_activity, Colors.WeltadorBlack)));
            }
            else
            {
                _fieldActionButton.SetImageDrawable(null);
                _fieldActionButton.SetBackgroundDrawable(null);
            }
        }

        /// <summary>
        /// Aligns to the end, 80% of edit height tall, with end and top margins equal to the
        /// padding; for a 120 px field the button is 96 px tall, 12 px from the top and end.
        /// </summary>
        private void BarcodeButtonPositioning(FrameLayout.LayoutParams barcodeLayout, int editFieldPadding)
        {
            barcodeLayout.Gravity = GravityFlags.End;

            barcodeLayout.Height = (int)Math.Round(_editField.Height * 0.8, 0);
            barcodeLayout.MarginEnd = editFieldPadding;
            barcodeLayout.TopMargin = editFieldPadding;
        }
    }
}
