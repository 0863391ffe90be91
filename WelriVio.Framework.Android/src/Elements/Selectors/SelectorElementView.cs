/*
 * Draws a selector row: a single-line title that fills the width, followed by a down-triangle
 * icon, both drawn in one colour taken from the theme service. A tap opens the element's selector
 * list asynchronously. While the view is attached, any property change on the element refreshes
 * the title, the icon's visibility and clickability, and the background. The same refresh runs on
 * every attach, so the view is correct after being detached and attached again.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Ioc;
using R = WelriVio.Framework.Resource;

namespace WelriVio.Framework.UI.Elements.Selectors
{
    public class SelectorElementView : LinearLayout, Android.Views.View.IOnClickListener
    {
        private readonly SelectorElement _element;
        private readonly TextView _titleTextView;
        private readonly ImageView _openIcon;

        public SelectorElementView(Context context, SelectorElement element)
            : base(context)
        {
            // The theme service comes from the container and is used only to pick the colour for
            // the title and the icon.
            Resolver.TryResolve<IThemeService>(out IThemeService themeService);

            _element = element ?? throw new ArgumentNullException(nameof(element));
            _element = element;
            Orientation = Android.Widget.Orientation.Horizontal;

            LayoutParams layoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            LayoutParameters = layoutParameters;

            var style = new ContextThemeWrapper(context, R.Style.Theme_Weltador_Base);
            _titleTextView = new TextView(style, null, R.Attribute.weltadorFormHeaderStyle);
            // One colour, from the branding key or the given granite key, is shared by the title
            // and the icon.
            var color = themeService.GetBrandingColorOrGraniteColor(
                BrandElement.MainFormColor1, "granite-color-text");
            _titleTextView.SetTextColor(color.ToUIColor());
            _titleTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 16f);
            // One line with an end ellipsis keeps a long title from growing the row's height.
            _titleTextView.SetMaxLines(1);
            _titleTextView.Ellipsize = TextUtils.TruncateAt.End;
            // Weight 1 lets the title take all the space the fixed-size icon leaves free.
            layoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0)
            {
                Weight = 1f
            };
            layoutParameters.SetMarginDp(context, 6, 3, 6, 3);
            _titleTextView.LayoutParameters = layoutParameters;
            AddView(_titleTextView);

            // This view is only used to render the coloured triangle into a drawable for the plain
            // ImageView below.
            UmaImageView image = new UmaImageView(style)
            {
                Color = color.ToUIColor(),
                Image = IconUtils.TriangleDown
            };

            _openIcon = new ImageView(style);
            // The 24 dp converted to pixels gives the icon a fixed square size on any screen
            // density.
            int px = (int)DisplayHelper.ConvertDpToPixel(24, context);
            layoutParameters = new LayoutParams(px, px)
            {
                Gravity = GravityFlags.CenterVertical
            };
            layoutParameters.SetMarginDp(context, 0, 2, 3, 2);
            // Copying the right margin into MarginEnd keeps the same end spacing when the margins
            // are resolved by layout direction.
            layoutParameters.MarginEnd = layoutParameters.RightMargin;
            _openIcon.SetPaddingDp(0, 4, 4, 4);
            _openIcon.LayoutParameters = layoutParameters;
            _openIcon.SetImageDrawable(image.ToDrawable(24, 24));
            _openIcon.SetScaleType(ImageView.ScaleType.FitCenter);
            AddView(_openIcon);

            // The view is its own click listener; whether taps register is controlled by Clickable
            // in UpdateSelectorButton.
            SetOnClickListener(this);

            ContentDescription = AutomationIdentifiers.SelectorElementView;
        }

        /// <summary>
        /// The click callback returns at the first await, and the selector opens as the task
        /// continues.
        /// </summary>
        public async void OnClick(View v)
        {
            await _element.OpenSelectorLov();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // The subscription lasts only while attached and is removed in OnDetachedFromWindow,
            // so a detached view is not kept updating.
            _element.PropertyChanged += Element_PropertyChanged;
            UpdateTitle();
            UpdateSelectorButton();
            UpdateBackground();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            _element.PropertyChanged -= Element_PropertyChanged;
        }

        /// <summary>
        /// Every property change refreshes all three parts, whatever the property's name.
        /// </summary>
        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTitle();
            UpdateSelectorButton();
            UpdateBackground();
        }


        private void UpdateBackground()
        {
            SetBackgroundColor(_element.BackgroundColor.ToUIColor());
        }

        private void UpdateSelectorButton()
        {
            // IsOpenable controls both the icon and clickability; Gone frees the icon's space, so
            // the title widens.
            if (_element.IsOpenable)
            {
                _openIcon.Visibility = ViewStates.Visible;
                Clickable = true;
            }
            else
            {
                _openIcon.Visibility = ViewStates.Gone;
                Clickable = false;
            }
        }

        private void UpdateTitle()
        {
            _titleTextView.Text = _element?.Title;
        }
    }
}
