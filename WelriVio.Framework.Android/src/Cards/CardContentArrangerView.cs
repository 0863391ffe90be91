/*
 * Lays out a card's panel items by handing them to a nested FieldArranger subclass, which works
 * out columns, sizes and positions. Setting Views re-adds the child views. Setting either Views or
 * CardData pushes the data into every item and gives the arranger a fresh list. OnMeasure
 * re-evaluates each item's visibility against the card data before measuring and arranging, and
 * OnLayout arranges again at the final width. Hidden items are measured and laid out with zero
 * height, so they take no vertical space.
 */
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Core.View;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using System.Collections.Generic;

namespace WelriVio.Framework.UI.Cards
{
    public class CardContentArrangerView : ViewGroup
    {
        const int _itemPadding = 5;
        List<CardPanelItem> _views;
        ViewData _cardData;

        readonly Arranger _arranger;

        public List<CardPanelItem> Views
        {
            get { return _views; }
            set
            {
                // The lists are compared by reference, so reassigning the same list after changing
                // its contents does not re-add the child views.
                if (_views != value)
                {
                    _views = value;
                    PrepareViews();
                }
            }
        }

        public ViewData CardData
        {
            get { return _cardData; }
            set
            {
                _cardData = value;
                UpdateData();
            }
        }

        public CardContentArrangerView(Context context)
            : this(context, null)
        {
        }

        public CardContentArrangerView(Context context, IAttributeSet attrs)
            : this(context, attrs, Resource.Attribute.summaryPanelStyle)
        {
        }

        public CardContentArrangerView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            _arranger = new Arranger(context);
        }

        /// <summary>
        /// Clears the view group and adds each item as a child. With a null list the arranger gets
        /// an empty array, and the method returns without calling UpdateData or invalidating.
        /// </summary>
        void PrepareViews()
        {
            RemoveAllViews();

            if (_views == null)
            {
                _arranger.Children = new CardPanelItem[0];
                return;
            }

            foreach (var view in _views)
            {
                AddView(view);
            }
            UpdateData();
        }

        void UpdateData()
        {
            if (_views != null)
            {
                // A separate list is handed to the arranger, so later changes to the Views list
                // reach it only through the next UpdateData call.
                var childList = new List<CardPanelItem>();

                foreach (var view in _views)
                {
                    childList.Add(view);

                    view.UpdateData(CardData);
                }

                _arranger.Children = childList;
            }
            else
            {
                _arranger.Children = new CardPanelItem[0];
            }

            Invalidate();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = 0, height = 0;
            int widthSize = MeasureSpec.GetSize(widthMeasureSpec);
            int heightSize = MeasureSpec.GetSize(heightMeasureSpec);

            // The arranger's default width is the smaller of the two spec sizes; for example, 1080
            // by 600 gives 600.
            _arranger.DefaultWidth = widthSize > heightSize ? heightSize : widthSize;
            _arranger.RightToLeft = ViewCompat.GetLayoutDirection(this) == ViewCompat.LayoutDirectionRtl;

            if (_arranger.Children != null && _arranger.Children.Any())
            {
                foreach (var item in _arranger.Children)
                {
                    // Visibility must be refreshed before measuring, because MeasureItem reports
                    // zero height for items that are not visible.
                    item.CardDefItem.UpdateIsVisible(this.CardData);
                }

                _arranger.HorizontalPadding = _itemPadding;
                _arranger.VerticalPadding = _itemPadding;
                _arranger.Measure(widthSize, out width, out height);

                var availableHeight = _arranger.Arrange(widthSize);

                if (availableHeight > 0)
                    availableHeight += _itemPadding;

                // ResolveSizeAndState reconciles the desired size with the parent's spec: an exact
                // 800 wins over a desired 650, while an AtMost 800 keeps 650.
                width = ResolveSizeAndState(width, widthMeasureSpec, 0);
                height = ResolveSizeAndState(height, heightMeasureSpec, 0);

                SetMeasuredDimension(width, height);
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var width = r - l;
            if (_arranger.Children != null)
                _arranger.Arrange(width);
        }

        sealed class Arranger : FieldArranger<CardPanelItem>
        {
            public Arranger(Context context)
            {
                // Converts the arranger's preferred column width from dp into pixels for this
                // context's display density.
                PreferedColumnWidth = (int)DisplayHelper.ConvertDpToPixel(PreferedColumnWidth, context);
                LastColumnFillsRow = true;
                AlignLastColumnRight = true;
            }

            protected override WelriVio.UI.Controls.SizeHint GetItemSizeHint(CardPanelItem item)
            {
                return item.SizeHint;
            }

            protected override ItemSize MeasureItem(CardPanelItem item, int availableWidth)
            {
                // The width is capped at the available width, and a raw 0 height spec means
                // unspecified, so the item picks its own height.
                item.Measure(MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.AtMost), 0);
                return new ItemSize(item.MeasuredWidth, item.CardDefItem.IsVisible ? item.MeasuredHeight : 0);
            }

            protected override void PositionItem(CardPanelItem item, int x, int y, int width, int height)
            {
                item.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                item.Layout(x, y, x + width, y + (item.CardDefItem.IsVisible ? height : 0));
            }
        }
    }
}
