/*
 * Shared base for command-style field handlers, which holds the text view and an action button.
 * Clickability and navigation follow the command field's CanExecute property. A click runs the
 * command only if the command itself reports it can execute. The value appears as text, with the
 * localized None string for null or empty values.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace WelriVio.UI.Fields
{
    internal partial class CommandHandlerBase : FieldTypeHandler
    {
        private TextView _textView;
        private AndroidX.AppCompat.Widget.AppCompatImageButton _actionButton;
        public TextView View => _textView;

        /// <summary>
        /// When the field has no command, or is not a CommandField, IsNavigable and IsClickable are
        /// left as they were.
        /// </summary>
        protected void UpdateClickability()
        {
            if (this.Field is CommandField commandField
            && commandField.Command != null)
            {
                if (commandField.CanExecute == true)
                {
                    this.IsNavigable = true;
                    this.IsClickable = true;
                }
                else
                {
                    this.IsNavigable = false;
                    this.IsClickable = false;
                }
            }
        }

        protected void UpdateHyperlinkTextColor()
        {
            // A hyperlink that can execute gets the purple resource colour and an underline.
            // Otherwise it gets the dark gray colour.
            if (this.Field is HyperlinkField hyperlinkField && hyperlinkField.CanExecute)
            {
                View.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(View.Context, Resource.Color.WeltadorPurple)));
                View.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
            }
            else
            {
                View.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(View.Context, Resource.Color.WeltadorGrayDark)));
            }
        }

        protected void UpdateFieldValue()
        {
            var value = Field.Value;

            // An empty string is treated like null, so "" shows None, while a value of 0 shows
            // "0".
            if (value == null || Object.Equals(value, string.Empty))
            {
                View.Text = WelriVio.Localization.Strings.None;
            }
            else
            {
                View.Text = value.ToString();
            }
        }

        public void ActionButtonClick()
        {
            if (this.Field is CommandField commandField && commandField.Command != null)
            {
                // This asks the ICommand itself with a null parameter, which can differ from the
                // field's CanExecute property that drives clickability.
                if (commandField.Command.CanExecute(null))
                {
                    commandField.Command.Execute(null);
                }
            }
        }

        public override void OnClick()
        {
            base.OnClick();

            // The check is made again at click time rather than relying on IsClickable.
            if ((this.Field is CommandField commandField)
                && (commandField.Command != null)
                && commandField.Command.CanExecute(null))
            {
                commandField.Command.Execute(null);
            }
        }

        /// <summary>
        /// Adapts an event-handler signature so that view clicks take the same path as OnClick.
        /// </summary>
        private void OnViewClicked(object sender, EventArgs args)
        {
            OnClick();
        }
    }
}
