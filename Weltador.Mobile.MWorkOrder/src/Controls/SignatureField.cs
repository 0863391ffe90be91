using System;
using Android.Content;
using Android.Graphics;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    /// <summary>
    /// The signature pad of the report-in form and the signature dialog, no taller than MaxHeight
    /// when that is set.
    /// </summary>
    public class SignatureField : WelriVio.UI.Controls.SignatureControlView
    {
        public SignatureField(Context context, SignatureData signatureData) : base(context)
        {
        }

        public int MaxHeight { get; set; }

        /// <summary>
        /// Draws onto the signature itself; a pad not drawn on yet gets a blank one first.
        /// </summary>
        public Canvas Canvas
        {
            get
            {
                if (CanvasBitmap == null)
                {
                    CanvasBitmap = Bitmap.CreateBitmap(Math.Max(Width, 1), Math.Max(Height, 1), Bitmap.Config.Argb8888);
                }
                return new Canvas(CanvasBitmap);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            if (MaxHeight > 0 && MeasuredHeight > MaxHeight)
            {
                SetMeasuredDimension(MeasuredWidth, MaxHeight);
            }
        }
    }
}
