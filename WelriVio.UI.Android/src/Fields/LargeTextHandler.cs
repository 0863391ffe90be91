/*
 * Shows a field's text in a compact text view and edits it in a separate dialog. When the field is
 * not read-only, tapping the view opens an AlertDialog hosted by a retained dialog fragment. Done
 * writes the dialog's text to Field.Value, and the view is refreshed from the field in
 * OnFieldValueChanged. Changes to the read-only and required flags restyle the background,
 * padding, link detection and hint. The dialog's edit box takes its input type and filters from
 * the field's text format, and an optional Scan button fills the field from the barcode service.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Util;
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
using WelriVio.Utility;
using System;
using System.Threading.Tasks;
using static Android.Content.Res.Resources;
using Application = Android.App.Application;
using EditText = Android.Widget.EditText;
using TextView = Android.Widget.TextView;

namespace WelriVio.UI.Fields
{
    internal class LargeTextHandler : FieldTypeHandler
    {
        private Context _context;
        private TextView _largeTextField;
        private LinearLayout _textViewContainer;
        
        public TextView LargeEditText => _largeTextField;
        /// <summary>
        /// Walks the BaseContext chain from the constructor's context and returns the first
        /// Activity found. It returns null once it reaches a context that is not a ContextWrapper
        /// without finding one.
        /// </summary>
        protected Android.App.Activity Activity
        {
            get
            {
                var context = _context;
                while (context is ContextWrapper)
                {
                    if (context is Android.App.Activity)
                        return context as Android.App.Activity;

                    context = (context as ContextWrapper).BaseContext;
                }
                return null;
            }
        }

        public LargeTextHandler(Context context, Field field)
            : base(context, field)
        {
            _context = context;

            _textViewContainer = new LinearLayout(context)
            {
                Orientation = Android.Widget.Orientation.Horizontal,
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1),
            };

            // With width 0 and weight 1 the text view takes the container's remaining width, and
            // long text is ellipsized at its end; full editing happens only in the dialog.
            _largeTextField = new AppCompatTextView(context, null, Resource.Attribute.fieldMaterialOutlinedViewStyle)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1),
                Clickable = true,
                Ellipsize = global::Android.Text.TextUtils.TruncateAt.End,
            };

            _largeTextField.SetAutomationIdentifier(AutomationIdentifiers.Field(field));
            // SetTextIsSelectable makes the view focusable in touch mode, so that is turned back
            // off on the next line; a tap then raises Click, which opens the dialog, rather than
            // only taking focus.
            _largeTextField.SetTextIsSelectable(true);
            _largeTextField.FocusableInTouchMode = false;
            _textViewContainer.AddView(_largeTextField);
            // The content view is set before the state-dependent steps, so hint, background,
            // current text, padding and link mode are all applied from the field's present state.
            SetContentView(_textViewContainer);
            UpdatePlaceholderText();
            UpdateFieldBackground();
            OnFieldValueChanged();
            UpdateInputType();
        }

        /// <summary>
        /// Attached in OnAttachEvents; taps on a read-only field do nothing.
        /// </summary>
        private void LargeTextField_Click(object sender, EventArgs e)
        {
            if (!Field.ActualIsReadOnly)
            {
                OpenLargeEditTextDialog();
            }
        }

        private void UpdateFieldBackground()
        {
            if (Field.ActualIsReadOnly)
            {
                // Read-only fields get a transparent background so they read as plain text;
                // editable fields get the outlined selector drawable.
                _largeTextField.SetBackgroundColor(new Color(ContextCompat.GetColor(_largeTextField.Context, Android.Resource.Color.Transparent)));                
            }
            else
            {
                _largeTextField.SetBackgroundDrawable(ContextCompat.GetDrawable(_largeTextField.Context, Resource.Drawable.material_outline_edit_text_selector));
            }
        }

        private void UpdateInputType()
        {
            // Read-only: web URLs in the text become links, the handler's view is not clickable,
            // and padding is tight (4 dp at the sides, none on the container). Editable: no auto
            // links, 12 dp padding all round, and 4 dp side padding on the container.
            if (Field.ActualIsReadOnly)
            {
                View.Clickable = false;
                _largeTextField.AutoLinkMask = MatchOptions.WebUrls;
                _largeTextField.SetPaddingDp(4, 0, 4, 0);
                _textViewContainer.SetPaddingDp(0);
            }
            else
            {
                View.Clickable = true;
                _largeTextField.AutoLinkMask = MatchOptions.None;
                _largeTextField.SetPaddingDp(12);
                _textViewContainer.SetPaddingDp(4, 0, 4, 0);
            }
        }

        private void UpdatePlaceholderText()
        {
            _largeTextField.SetHintTextColor(PlaceholderTextColor);

            // Required takes precedence over read-only, so a field that is both shows the Required
            // hint; an optional read-only field shows None, and an optional editable field has no
            // hint.
            if (Field.ActualIsRequired)
            {
                _largeTextField.Hint = Strings.Required;
            }
            else if (Field.ActualIsReadOnly)
            {
                _largeTextField.Hint = Strings.None;
            }
            else
            {
                _largeTextField.Hint = null;
            }
        }

        public override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);

            switch (propertyName)
            {
                // A read-only change touches background, padding, link mode and hint together,
                // because each of them depends on that flag.
                case nameof(Field.ActualIsReadOnly):

                    UpdateFieldBackground();
                    UpdateInputType();
                    UpdatePlaceholderText();
                    break;

                case nameof(Field.ActualIsRequired):

                    UpdatePlaceholderText();
                    break;
            }
        }

        protected override void OnAttachEvents()
        {
            base.OnAttachEvents();

            if (_largeTextField != null)
            {
                _largeTextField.Click += LargeTextField_Click;
            }
        }

        protected override void OnDetachEvents()
        {
            base.OnDetachEvents();

            if (_largeTextField != null)
            {
                _largeTextField.Click -= LargeTextField_Click;
            }
        }

        public override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();

            var textIn = Field.Value;
            if (LargeEditText != null)
            {
                // A null Field.Value shows as empty text.
                LargeEditText.Text = textIn?.ToString() ?? string.Empty;
            }
        }

        public void OpenLargeEditTextDialog()
        {
            // The read-only check is repeated here because this method is public and can be called
            // without a tap.
            if (Field.ActualIsReadOnly)
            {
                return;
            }

            ClearFocus();

            AppCompatDialogFragment editNameDialog = new EditTextFragment(Field);
            // A new fragment is created on each call and shown under the tag Edit_text; the
            // Activity must be an AppCompatActivity to supply a SupportFragmentManager.
            editNameDialog.Show(((AppCompatActivity)Activity)?.SupportFragmentManager, "Edit_text");
        }

        /// <summary>
        /// Dialog fragment that builds the edit dialog from the Field it was given and writes
        /// results straight back to that Field.
        /// </summary>
        private class EditTextFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
        {
            private readonly Field _field;
            EditText _largeTextBox;

            public EditTextFragment(Field field) : base()
            {
                // A retained instance is kept across activity re-creation, so _field stays set
                // without being saved to a bundle.
                RetainInstance = true;
                _field = field;
            }

            public override global::Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
            {
                base.OnCreateDialog(savedInstanceState);

                AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                Android.Views.View view = Activity.LayoutInflater.Inflate(Resource.Layout.large_text_edit, null);

                _largeTextBox = view.FindViewById<EditText>(Resource.Id.large_edittext);
                _largeTextBox.Text = _field.Value?.ToString() ?? string.Empty;
                // Puts the caret after the last character so typing continues the existing text.
                _largeTextBox.SetSelection(_largeTextBox.Text.Length);

                builder.SetTitle(_field.Label);
                builder.SetView(view);

                // Done copies the box's text into the field and then signals that the interaction
                // finished, in that order, so listeners see the new value.
                builder.SetPositiveButton(Strings.Done, (senderAlert, args) =>
                {
                    _field.Value = _largeTextBox.Text;
                    _field.NotifyInteractionFinished();
                });
                // Cancel has an empty handler; the AlertDialog's own dismissal closes it and the
                // field is left unchanged.
                builder.SetNegativeButton(Strings.Cancel, (senderAlert, args) => { });

                // The Scan button appears only for an EntryField that has barcodes enabled while a
                // barcode service is registered.
                if (_field is EntryField entryField && entryField.BarcodeEnabled && PlatformServices.BarcodeService != null)
                {
                    builder.SetNeutralButton(Strings.Scan, (senderAlert, args) => GetResultFromBarcode());
                }

                // Called after _largeTextBox is found in the inflated layout, because it sets that
                // box's input type and filters.
                UpdateCapitalization();

                AlertDialog dialog = builder.Create();
                // Touches outside the dialog do not close it; only one of its buttons does.
                dialog.SetCanceledOnTouchOutside(false);

                return dialog;
            }

            /// <summary>
            /// After base.OnResume and an 80 ms wait, the edit box takes focus and the soft
            /// keyboard is requested with ShowFlags.Implicit. Because the method is async void, no
            /// caller observes an exception thrown after the await.
            /// </summary>
            public override async void OnResume()
            {
                base.OnResume();
                await Task.Delay(80);

                _largeTextBox.RequestFocus();
                var manager = (InputMethodManager)_largeTextBox.Context.GetSystemService(Context.InputMethodService);
                manager.ShowSoftInput(_largeTextBox, ShowFlags.Implicit);
            }

            /// <summary>
            /// Tapping Scan closes the dialog, so the scanned text goes directly to the field and
            /// not into the box. A null or empty result leaves the field unchanged and raises no
            /// scan notification.
            /// </summary>
            private async void GetResultFromBarcode()
            {
                var result = await PlatformServices.BarcodeService.ScanTextAsync();
                if (!string.IsNullOrEmpty(result))
                {
                    _field.Value = result;
                    _field.NotifyTextScanned(result);
                }
            }

            /// <summary>
            /// All three TextField formats get a multi-line text input type with the emoji filter
            /// and a length cap of MaxLength; Uppercase adds an all-caps filter, and Lowercase adds
            /// a lower-case filter. Fields that are not a TextField get only the default input
            /// type, with no filters.
            /// </summary>
            private void UpdateCapitalization()
            {
                TextField textField = _field as TextField;
                if (textField != null)
                {
                    switch (textField.TextFormat)
                    {
                        case TextFormats.Uppercase:

                            _largeTextBox.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagCapCharacters;
                            _largeTextBox.SetFilters(new IInputFilter[] { new EmojiFilter(), new InputFilterAllCaps(), new InputFilterLengthFilter(textField.MaxLength) });
                            break;

                        case TextFormats.Lowercase:

                            _largeTextBox.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagNoSuggestions;
                            _largeTextBox.SetFilters(new IInputFilter[] { new EmojiFilter(), new InputFilterAllLowerCase(), new InputFilterLengthFilter(textField.MaxLength) });
                            break;

                        default:

                            _largeTextBox.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagCapSentences | InputTypes.TextFlagNoSuggestions;
                            _largeTextBox.SetFilters(new IInputFilter[] { new EmojiFilter(), new InputFilterLengthFilter(textField.MaxLength) });
                            break;
                    }
                }
                else
                    _largeTextBox.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagCapSentences | InputTypes.TextFlagNoSuggestions;
            }

            public override void OnDestroyView()
            {
                // Clearing the dismiss message keeps a retained fragment's dialog from sending its
                // dismiss notification while only the view is being destroyed.
                if (Dialog != null && RetainInstance)
                    Dialog.SetDismissMessage(null);
                base.OnDestroyView();
            }
        }

        /// <summary>
        /// Input filter that rejects a whole inserted range if any char in it is a surrogate or an
        /// other-symbol character.
        /// </summary>
        private class EmojiFilter : Java.Lang.Object, IInputFilter
        {
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                for (int i = start; i < end; i++)
                {
                    int type = Java.Lang.Character.GetType(source.CharAt(i));
                    // A single such char makes the filter return an empty string. Pasting text
                    // that contains one therefore drops the entire pasted chunk, not just that
                    // char.
                    if (type == Java.Lang.Character.Surrogate || type == Java.Lang.Character.OtherSymbol)
                    {
                        return new Java.Lang.String(string.Empty);
                    }
                }
                // Under the InputFilter contract, returning null accepts the source range
                // unchanged.
                return null;
            }
        }
    }
}
