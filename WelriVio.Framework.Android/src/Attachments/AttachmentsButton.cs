/*
 * Provides an always-shown menu item for attachments. Its icon is a shared attachment glyph with a
 * count badge layered on top. The button subscribes to the command item's WeakPropertyChanged and
 * copies IsEnabled, IsVisible and AttachmentCount into Enabled, Visible and the badge. Selecting
 * the item runs the command asynchronously. The nested drawable paints nothing for a zero count, a
 * circle for counts of one or two characters, and a padded rounded rectangle for longer ones,
 * anchored at the top-right of the icon.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Navigation;
using WelriVio.Utility;


namespace WelriVio.Framework.UI.Attachments
{
    public sealed class AttachmentsButton : ActionMenuItem
    {
        private readonly AttachmentCommandItem _commandItem;
        private readonly BadgeCountDrawable _countDrawable;
        /// <summary>
        /// Shared by all instances and built from the icon of the first command item that reaches
        /// the constructor. The icons of later command items are never read.
        /// </summary>
        private static Drawable _storedIcon;

        public AttachmentsButton(AttachmentCommandItem commandItem)
            : base(Localization.Strings.Attachments)
        {
            // A null command item throws before anything is subscribed, so the handler always has
            // a source.
            _commandItem = commandItem ?? throw new ArgumentNullException("commandItem");
            _commandItem.WeakPropertyChanged += CommandItem_WeakPropertyChanged;
            ShowAsAction = ShowAsAction.Always;
            ShouldTint = false;
            TintColor = Resource.Color.WeltadorWhite;
            OnSelected = DoAction;

            // The icon is expected to always be the same so store it as a static variable so that it can be reused
            if (_storedIcon == null)
            {
                _storedIcon = new WelriVio.UI.Images.UmaImageView(Android.App.Application.Context, _commandItem.Icon, Color.White).ToDrawable(24, 24);
            }

            _countDrawable = new BadgeCountDrawable();

            // Layers draw in array order, so the badge paints over the glyph. Both layers share
            // the item's icon bounds.
            LayerDrawable icon = new LayerDrawable(new Drawable[] { _storedIcon, _countDrawable });
            Icon = icon;

            // Syncs the current state once, because the handler reacts only to changes raised
            // after this point.
            UpdateVisibility();
            UpdateEnabled();
            UpdateCount();
        }

        /// <summary>
        /// The menu callback starts the command and returns without waiting for it to finish.
        /// </summary>
        private async void DoAction(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            await _commandItem.ExecuteAsync();
        }

        /// <summary>
        /// Each of the three property names triggers one matching update. Any other property name
        /// is ignored.
        /// </summary>
        private void CommandItem_WeakPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CommandItem.IsEnabled))
            {
                UpdateEnabled();
            }
            else if (e.PropertyName == nameof(CommandItem.IsVisible))
            {
                UpdateVisibility();
            }
            else if (e.PropertyName == nameof(AttachmentCommandItem.AttachmentCount))
            {
                UpdateCount();
            }
        }

        private void UpdateVisibility() => Visible = _commandItem.IsVisible;
        private void UpdateEnabled() => Enabled = _commandItem.IsEnabled;
        private void UpdateCount() => _countDrawable.SetCount(_commandItem.AttachmentCount);

        /// <summary>
        /// Draws the count as white text on a black shape. A null _count means nothing is drawn.
        /// </summary>
        private class BadgeCountDrawable : Drawable
        {
            private const int RectangleCornerRadius = 3;
            private const int RectanglePadding = 3;
            private readonly Rect _txtRect = new Rect();
            private readonly Paint _badgePaint;
            private readonly Paint _textPaint;
            private string _count;

            public override int Opacity => 0;

            public BadgeCountDrawable()
            {
                _badgePaint = new Paint();
                _badgePaint.Color = Color.Black;
                _badgePaint.AntiAlias = true;
                _badgePaint.SetStyle(Paint.Style.Fill);

                _textPaint = new Paint();
                _textPaint.Color = Color.White;
                _textPaint.SetTypeface(Typeface.Default);
                // The text size is 12 dp converted to pixels and truncated to a whole number.
                _textPaint.TextSize = (int)(DisplayHelper.ConvertDpToPixel(12, Application.Context));
                _textPaint.AntiAlias = true;
            }

            public override void Draw(Canvas canvas)
            {
                if (string.IsNullOrEmpty(_count))
                {
                    return;
                }

                // GetTextBounds sets _txtRect to the text's tight box measured from the baseline
                // origin. The box's width and size are kept when it is moved below.
                _textPaint.GetTextBounds(_count, 0, _count.Length, _txtRect);
                var textWidth = _txtRect.Width();

                var dstBounds = Bounds;

                // Position the text in top-right corner
                _txtRect.OffsetTo(dstBounds.Right - textWidth, dstBounds.Top);

                // For example, counts 7 and 42 draw a circle, while 100 gets a rounded rectangle.
                // A negative count such as -5 has two characters and also gets a circle.
                if (_count.Length <= 2)
                {
                    // The radius is a fixed 9.5 dp whatever the text width, centred on the text
                    // box.
                    var cornerRadius = DisplayHelper.ConvertDpToPixel(8f + 1.5f, Application.Context);

                    var circleX = _txtRect.Left + _txtRect.Width() / 2f;
                    var circleY = _txtRect.Top + _txtRect.Height() / 2f;

                    canvas.DrawCircle(circleX, circleY, cornerRadius, _badgePaint);
                    _textPaint.TextAlign = Paint.Align.Center;
                    // With centre alignment, the x value is the circle's centre, and the moved
                    // box's bottom serves as the baseline.
                    canvas.DrawText(_count, circleX, _txtRect.Bottom, _textPaint);
                }
                else
                {
                    // Corner radius and padding are both 3 dp, so the rectangle extends 3 dp
                    // beyond the text box on every side.
                    var cornerRadius = (int)DisplayHelper.ConvertDpToPixel(RectangleCornerRadius, Application.Context);
                    var padding = (int)DisplayHelper.ConvertDpToPixel(RectanglePadding, Application.Context);

                    // Draw the background (rectangle shape)
                    canvas.DrawRoundRect(
                        _txtRect.Left - padding,
                        _txtRect.Top - padding,
                        _txtRect.Right + padding,
                        _txtRect.Bottom + padding,
                        cornerRadius,
                        cornerRadius,
                        _badgePaint);

                    _textPaint.TextAlign = Paint.Align.Left;
                    canvas.DrawText(_count, _txtRect.Left, _txtRect.Bottom, _textPaint);
                }
            }

            public void SetCount(int count)
            {
                // A zero count becomes null, so Draw returns at once and no badge appears.
                _count = count == 0 ? null : count.ToString();
                // Requests a redraw so the new count shows.
                InvalidateSelf();
            }

            /// <summary>
            /// Alpha and colour filters are ignored, so the badge always draws with its own two
            /// paints.
            /// </summary>
            public override void SetAlpha(int alpha)
            {
                // Do nothing
            }

            public override void SetColorFilter(ColorFilter colorFilter)
            {
                // Do nothing
            }
        }
    }
}
