/*
 * Renders one field of a card as a custom ViewGroup made of an optional label, an optional contact
 * button and a content control. Create picks a subclass from the item's control type, and each
 * subclass supplies Control and refreshes it in OnUpdateData, setting ShowNone when there is
 * nothing to show. UpdateData stores the data, runs that hook, and then attaches either Control or
 * a lazily created 'none' label as the single content child. OnMeasure decides whether the label
 * sits beside the content or above it and records this in _labelLocation. OnLayout then places the
 * children from that choice, so a layout always depends on the measure pass before it.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using WelriVio.Framework.Extensions;
using WelriVio.Framework.UI.Controls;
using WelriVio.Framework.UI.Elements;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

using SizeHint = WelriVio.UI.Controls.SizeHint;
using MarkdownView = WelriVio.Framework.UI.Controls.MarkdownView;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// Represents an item in the <see cref="CardPanel"/>
    /// </summary>
    public class CardPanelItem : ViewGroup
    {
        /// <summary>
        /// Null when the subclass passes hasLabel false or the card definition hides the label; the
        /// measure code then skips the label branch.
        /// </summary>
        readonly TextView _label;
        /// <summary>
        /// Stored in pixels, converted from 5dp in the constructor; it is the gap after the label
        /// and twice it surrounds the contact button.
        /// </summary>
        readonly int _padding;
        readonly int _contactButtonSize;
        readonly bool _hasLabel;

        TextView _noneLabel;
        /// <summary>
        /// Written only by OnMeasure and read by OnLayout; None leaves both offsets at zero.
        /// </summary>
        LabelLocation _labelLocation;
        /// <summary>
        /// The content child currently attached to this group, either Control or _noneLabel; it is
        /// null until UpdateData has run.
        /// </summary>
        View _actualControl;
        ContactButton _contactButton;

        /// <summary>
        /// Gets the card def item
        /// </summary>
        public CardDefItem CardDefItem { get; }

        /// <summary>
        /// Gets the size hint of this item
        /// </summary>
        public SizeHint SizeHint { get; }

        /// <summary>
        /// Creates an instance of <see cref="CardPanelItem"/>
        /// </summary>
        /// <param name="context">The <see cref="Context"/></param>
        /// <param name="cardDefItem">The <see cref="CardDefItem"/></param>
        public static CardPanelItem Create(Context context, CardDefItem cardDefItem)
        {
            // Markdown, Badge and Address get their own subclass; every other control type falls
            // back to TextCardPanelItem.
            switch (cardDefItem.ControlType)
            {
                case CardDefItem.ControlTypes.Markdown:
                    return new MarkdownCardPanelItem(context, cardDefItem);
                case CardDefItem.ControlTypes.Badge:
                    return new BadgeCardPanelItem(context, cardDefItem);
                case CardDefItem.ControlTypes.Address:
                    return new AddressCardPanelItem(context, cardDefItem);
                default:
                    return new TextCardPanelItem(context, cardDefItem);
            }
        }

        /// <summary>
        /// Gets or sets whether this item may show the control next to its label when there is room; when false, the control is always shown below the label
        /// </summary>
        public bool AlwaysShowBelow { get; set; } = true;

        /// <summary>
        /// Gets the data associated with this card.
        /// </summary>
        protected Data.ViewData Data { get; private set; }

        /// <summary>
        /// Gets the inner control that handles the showing of the data
        /// </summary>
        protected View Control { get; set; }

        /// <summary>
        /// Gets or sets whether to show the 'none' label
        /// </summary>
        protected bool ShowNone { get; set; }

        /// <summary>
        /// Creates an instance of <see cref="CardPanelItem"/>
        /// </summary>
        /// <param name="context">The <see cref="Context"/></param>
        /// <param name="cardDefItem">The <see cref="CardDefItem"/></param>
        /// <param name="hasLabel"></param>
        protected CardPanelItem(Context context, CardDefItem cardDefItem, bool hasLabel) : base(context)
        {
            // The sizes are converted to pixels once, so measuring and layout work in pixels
            // throughout.
            _contactButtonSize = (int)DisplayHelper.ConvertDpToPixel(30, context);
            _padding = (int)DisplayHelper.ConvertDpToPixel(5, context);
            _hasLabel = hasLabel;

            CardDefItem = cardDefItem;
            // Apply field size if possible
            if (CardDefItem.Field != null) SizeHint = CardDefItem.Field.ControlSize.ToSizeHint();
            else SizeHint = SizeHint.Full;

            // The label is created only when the subclass allows it and the card definition asks
            // for it; its style comes from a themed context and the summary panel label attribute.
            if (_hasLabel && cardDefItem.ShowLabel)
            {
                var labelStyleContext = new ContextThemeWrapper(Context, Resource.Style.Theme_Weltador_Base);
                _label = new TextView(labelStyleContext, null, Resource.Attribute.summaryPanelLabelStyle)
                {
                    Text = CardDefItem.Label
                };
                AddView(_label);
            }

            // The contact button exists only when the field defines a contact widget, and it is
            // square at the contact button size; its Source is set later, by UpdateData.
            if (CardDefItem.Field?.ContactWidget != null)
            {
                _contactButton = new ContactButton(context)
                {
                    LayoutParameters = new LayoutParams(_contactButtonSize, _contactButtonSize)
                };
                AddView(_contactButton);
            }
        }

        void ContactButton_Click(object sender, EventArgs e)
        {
            // The dialog opens only when the item is hosted in an UmaActivity, the button has a
            // source and no fragment tagged "contactWidget" is already present, so repeated taps
            // don't stack dialogs.
            if (Context is UmaActivity contextActivity && _contactButton.Source != null && contextActivity.SupportFragmentManager.FindFragmentByTag("contactWidget") == null)
            {
                new ContactWidgetControl(_contactButton.Source).Show(contextActivity.SupportFragmentManager, "contactWidget");
            }
        }

        /// <summary>
        /// The order matters: Data must be set before OnUpdateData so subclasses read the new data,
        /// and ShowNone is read only after the hook has set it.
        /// </summary>
        public void UpdateData(Data.ViewData cardData)
        {
            Data = cardData;
            OnUpdateData();

            var newControl = Control;
            if (ShowNone)
            {
                if (_noneLabel == null)
                {
                    var labelStyleContext = new ContextThemeWrapper(Context, Resource.Style.Theme_Weltador_Base);
                    _noneLabel = new TextView(labelStyleContext, null, Resource.Attribute.summaryPanelLabelStyle)
                    {
                        Text = Strings.None
                    };
                }
                newControl = _noneLabel;
            }

            // The child is swapped only when the target view changes, so repeated updates with the
            // same control don't remove and re-add it; a null target removes the old child and
            // adds nothing.
            if (!ReferenceEquals(_actualControl, newControl))
            {
                if (_actualControl != null) RemoveView(_actualControl);
                _actualControl = newControl;
                if (_actualControl != null) AddView(_actualControl);
            }

            if (_contactButton != null) UpdateContactButton(cardData);
        }

        /// <summary>
        /// Hook for subclasses to push Data into Control and set ShowNone; the base version does
        /// nothing.
        /// </summary>
        protected virtual void OnUpdateData()
        {
        }

        /// <summary>
        /// The widget is chosen for the current data and starts loading its details when one
        /// exists; a null widget clears the button's source, which the click handler checks.
        /// </summary>
        void UpdateContactButton(Data.ViewData cardData)
        {
            var cw = CardDefItem.GetContactWidget(cardData);
            _contactButton.Source = cw;
            cw?.LoadDetails();
        }

        /// <summary>
        /// cbwidth is the button's square size and acts as a minimum height, and cboffset is the
        /// horizontal space the button takes with padding on both sides; both stay 0 unless the
        /// button exists and is visible.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int cbwidth = 0;
            int cboffset = 0;
            if (_contactButton != null && _contactButton.Visibility == ViewStates.Visible)
            {
                cbwidth = _contactButtonSize;
                cboffset = _contactButtonSize + 2 * _padding;
            }

            if (_label != null && !string.IsNullOrEmpty(_label.Text))
            {
                var availableWidth = MeasureSpec.GetSize(widthMeasureSpec);

                // Label and content are first measured unconstrained to get their natural widths
                // for the side-by-side check.
                _label.Measure(MeasureSpec.MakeMeasureSpec(LayoutParams.WrapContent, MeasureSpecMode.Unspecified),
                    MeasureSpec.MakeMeasureSpec(LayoutParams.WrapContent, MeasureSpecMode.Unspecified));

                _actualControl.Measure(MeasureSpec.MakeMeasureSpec(LayoutParams.WrapContent, MeasureSpecMode.Unspecified),
                    MeasureSpec.MakeMeasureSpec(LayoutParams.WrapContent, MeasureSpecMode.Unspecified));

                // Worked example at 2px per dp: padding 10, button 60, so cboffset is 80; label
                // 100 and content 150 give 100 + 10 + 150 + 80 = 340, which fits in 400 but not in
                // 300.
                var totalWidth = _label.MeasuredWidth + _padding + _actualControl.MeasuredWidth + cboffset;

                int width;
                int height;
                // Despite the name, true permits the side-by-side placement; if the row fits, the
                // height is the largest of label, content and button.
                if (AlwaysShowBelow && totalWidth <= availableWidth)
                {
                    width = totalWidth;
                    height = Math.Max(_label.MeasuredHeight, _actualControl.MeasuredHeight);
                    height = Math.Max(cbwidth, height);
                    _labelLocation = LabelLocation.Right;
                }
                else
                {
                    // When stacked, the content is measured again with the parent's constraints so
                    // it can wrap to the available width; the height is the label's plus the
                    // content's, but never less than the button.
                    _actualControl.Measure(widthMeasureSpec, heightMeasureSpec);
                    width = Math.Max(_label.MeasuredWidth, _actualControl.MeasuredWidth + cboffset);
                    height = Math.Max(cbwidth, _label.MeasuredHeight + _actualControl.MeasuredHeight);
                    _labelLocation = LabelLocation.Below;
                }

                SetMeasuredDimension(width, height);
            }
            else if (_actualControl == null)
            {
                // With no visible label and no content the item takes no space.
                SetMeasuredDimension(0,0);
                _labelLocation = LabelLocation.None;
            }
            else
            {
                // Without a label the content gets the parent's constraints and the button sits in
                // front of it.
                _actualControl.Measure(widthMeasureSpec, heightMeasureSpec);
                SetMeasuredDimension(_actualControl.MeasuredWidth + cboffset,
                    Math.Max(cbwidth, _actualControl.MeasuredHeight));
                _labelLocation = LabelLocation.None;
            }
        }

        /// <summary>
        /// The offsets come from the last measure: Right shifts the button and content past the
        /// label plus padding, and Below starts them under the label.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int xoffset = 0;
            int yoffset = 0;

            if (_labelLocation == LabelLocation.Right)
            {
                xoffset = _label.MeasuredWidth + _padding;
            }
            else if (_labelLocation == LabelLocation.Below)
            {
                yoffset = _label.MeasuredHeight;
            }

            if (_label != null)
            {
                this.LayoutChild(_label, 0, 0, _label.MeasuredWidth, _label.MeasuredHeight, r);
            }

            if (_contactButton != null)
            {
                this.LayoutChild(_contactButton, xoffset, yoffset, xoffset + _contactButtonSize, yoffset + _contactButtonSize, r);
                // The content starts after the button and the padding on each side of it, which
                // matches the cboffset used in OnMeasure.
                xoffset += _contactButtonSize + 2 * _padding;
            }

            if (_actualControl != null)
            {
                this.LayoutChild(_actualControl, xoffset, yoffset, xoffset + _actualControl.MeasuredWidth, yoffset + _actualControl.MeasuredHeight, r);
            }
        }

        /// <summary>
        /// The click handler is attached only while the view is in a window and detached again in
        /// OnDetachedFromWindow.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (_contactButton != null)
            {
                _contactButton.Click += ContactButton_Click;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            if (_contactButton != null)
            {
                _contactButton.Click -= ContactButton_Click;
            }
            base.OnDetachedFromWindow();
        }
    }

    /// <summary>
    /// Displays Markdown text
    /// </summary>
    public sealed class MarkdownCardPanelItem : CardPanelItem
    {
        readonly MarkdownView _view;

        /// <summary>
        /// Passes hasLabel false, so Markdown items never show a label; ShowNone is never set here
        /// and stays false.
        /// </summary>
        public MarkdownCardPanelItem(Context context, CardDefItem cardDefItem) : base(context, cardDefItem, false)
        {
            _view = new MarkdownView(Context);
            _view.MarkdownData = new WelriVio.UI.Controls.MarkdownData();
            _view.ShowMargin = false;
            Control = _view;
        }

        protected override void OnUpdateData()
        {
            base.OnUpdateData();

            // The existing MarkdownData is updated in place rather than replaced.
            if (_view.MarkdownData != null) CardDefItem.UpdateMarkdownData(Data, _view.MarkdownData);
        }
    }

    /// <summary>
    /// Default displayer for certain CPI controls
    /// </summary>
    public sealed class BadgeCardPanelItem : CardPanelItem
    {
        readonly BadgeView _view;

        public BadgeCardPanelItem(Context context, CardDefItem cardDefItem) : base(context, cardDefItem, true)
        {
            _view = new BadgeView(Context);
            // The badge object comes from the card definition; OnUpdateData casts it back to
            // CpiBadge to fill it.
            _view.Badge = (Badge)cardDefItem.CreateBadge();
            Control = _view;
        }

        protected override void OnUpdateData()
        {
            base.OnUpdateData();

            if (_view.Badge != null)
            {
                CardDefItem.UpdateBadge(Data, (Elements.CpiBadge)_view.Badge);
                // An empty badge text shows the 'none' label instead of a blank badge.
                ShowNone = string.IsNullOrEmpty(_view.Badge.Text);
            }
            else
            {
                ShowNone = true;
            }
        }
    }

    /// <summary>
    /// Default displayer for <see cref="Address"/> controls
    /// </summary>
    public sealed class AddressCardPanelItem : CardPanelItem
    {
        readonly AddressView _view;

        public AddressCardPanelItem(Context context, CardDefItem cardDefItem) : base(context, cardDefItem, true)
        {
            // Set to false, so the address always goes below its label, whatever the width.
            AlwaysShowBelow = false;
            _view = new AddressView(Context);
            _view.SetSelectable = false;
            _view.ShowButton = true;
            _view.Address = (WelriVio.UI.Controls.Address)cardDefItem.CreateAddress();
            Control = _view;
        }

        protected override void OnUpdateData()
        {
            base.OnUpdateData();

            ((Elements.CpiAddress)_view.Address).Update(Data, CardDefItem.AddressPresentations);
            // A missing or empty address shows the 'none' label.
            ShowNone = _view.Address != null ? _view.Address.IsEmpty : true;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // The item subscribes while attached so that a change to the address presentations
            // re-renders the address.
            CardDefItem.PropertyChanged += CardDefItem_PropertyChanged;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            CardDefItem.PropertyChanged -= CardDefItem_PropertyChanged;
        }

        private void CardDefItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CardDefItem.AddressPresentations))
            {
                // This calls OnUpdateData directly, so the address view and ShowNone refresh but
                // the attached child changes only on the next UpdateData.
                OnUpdateData();
            }
        }
    }
}
