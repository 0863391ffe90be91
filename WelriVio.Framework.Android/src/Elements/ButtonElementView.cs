/*
 * Renders an element's open button as a single header text with a small leading icon, and runs the
 * element's open command when the view is tapped. The label comes from the element, and the text
 * colour shows whether the command can currently run: black if it can, light gray if not. Label
 * updates arrive through the element's weak property-changed event, which is hooked whenever the
 * Element property is assigned. Colour updates come from the command's CanExecuteChanged, which is
 * subscribed only between attach and detach, so the colour is refreshed on every attach.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Images;

namespace WelriVio.Framework.UI.Elements
{
    public class ButtonElementView : LinearLayout
    {
        /// <summary>
        /// Backing field for Element. Assign it only through the property so the weak
        /// property-changed subscription moves along with it.
        /// </summary>
        private ElementWithButtonBase _element;
        private readonly TextView _header;

        public ElementWithButtonBase Element
        {
            get => _element;
            set
            {
                // Only a different reference triggers OnElementChanged, so assigning the same
                // element again does not add a second subscription.
                ElementWithButtonBase oldValue = _element;
                if (oldValue != value)
                {
                    _element = value;
                    OnElementChanged(oldValue, value);
                }
            }
        }

        public ButtonElementView(Context context, ElementWithButtonBase element) : base(context)
        {
            // The themed context lets the form header style attribute resolve to the base theme's
            // values for the header text.
            Context style = new ContextThemeWrapper(context, Resource.Style.Theme_Weltador_Base);
            _header = new TextView(style, null, Resource.Attribute.weltadorFormHeaderStyle);

            // Full width with weight 1 makes the header take whatever space the layout has left.
            LayoutParams layoutParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0)
            {
                Weight = 1f
            };
            layoutParams.SetMargins(
                (int)DisplayHelper.ConvertDpToPixel(6, context),
                (int)DisplayHelper.ConvertDpToPixel(3, context),
                (int)DisplayHelper.ConvertDpToPixel(6, context),
                (int)DisplayHelper.ConvertDpToPixel(3, context));
            _header.LayoutParameters = layoutParams;
            // This padding between the icon and the text is in raw pixels, not dp.
            _header.CompoundDrawablePadding = 18;
            _header.SetCompoundDrawablesWithIntrinsicBounds(
                new UmaImageView(context, element.OpenElementButtonImage).ToDrawable(16, 16),
                null, null, null);

            AddView(_header);

            Element = element;
            // The handler uses the constructor argument, so it keeps acting on that element even
            // if Element is reassigned later.
            Click += (sender, args) =>
            {
                // A null command makes the comparison false, so a tap without a command does
                // nothing.
                if (element.OpenElementButtonCommand?.IsEnabled == true &&
                    element.OpenElementButtonCommand.CanExecute(null))
                {
                    element.OpenElementButtonCommand.Execute(null);
                }
            };

            // A content description that is already set is kept; otherwise the automation
            // identifier is used.
            if (ContentDescription == null)
            {
                ContentDescription = AutomationIdentifiers.ButtonElementView;
            }
        }

        protected override void OnAttachedToWindow()
        {
            Element.OpenElementButtonCommand.CanExecuteChanged += OpenListCommand_CanExecuteChanged;
            UpdateHeaderText();
            UpdateColor();
        }

        protected override void OnDetachedFromWindow()
        {
            Element.OpenElementButtonCommand.CanExecuteChanged -= OpenListCommand_CanExecuteChanged;
        }

        private void OpenListCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            UpdateColor();
        }

        /// <summary>
        /// Moves the weak handler from the old element to the new one; either side may be null, for
        /// example on the first assignment.
        /// </summary>
        private void OnElementChanged(ElementBase oldValue, ElementBase newValue)
        {
            if (oldValue != null)
            {
                oldValue.WeakPropertyChanged -= Element_PropertyChanged;
            }

            if (newValue != null)
            {
                newValue.WeakPropertyChanged += Element_PropertyChanged;
            }
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only label changes are handled here; the colour follows the command's
            // CanExecuteChanged instead.
            if (e.PropertyName == nameof(Element.OpenElementButtonLabel))
            {
                UpdateHeaderText();
            }
        }

        private void UpdateHeaderText()
        {
            // A null element or a null label shows empty text.
            _header.Text = Element?.OpenElementButtonLabel ?? string.Empty;
        }

        private void UpdateColor()
        {
            // A null element, a null command or a false CanExecute all give the light gray colour.
            int color = (Element?.OpenElementButtonCommand?.CanExecute(null) == true)
                ? ContextCompat.GetColor(Context, Resource.Color.WeltadorBlack)
                : ContextCompat.GetColor(Context, Resource.Color.WeltadorGrayLight);
            _header.SetTextColor(new Android.Graphics.Color(color));
        }
    }
}
