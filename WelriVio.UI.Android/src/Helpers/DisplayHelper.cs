using Android.Content;
using Android.Util;
using AndroidX.Fragment.App;
using System;
using Java.Lang;
using Android.Views;

namespace WelriVio.UI.Helpers
{
    /// <summary>
    /// Class used for display purposes. Convert dp to px and vice versa
    /// </summary>
    public static class DisplayHelper
    {
        /// <summary>
        /// The multiplier, supplied by density dpi / 160
        /// </summary>
        private static float? _multiplier = null;

        /// <summary>
        /// Converts Dp to Px (Integer Input)
        /// </summary>
        /// <param name="dp">The dp to convert</param>
        /// <param name="context">The context</param>
        public static float ConvertDpToPixel(this int dp, Context context)
        {
            return ConvertDpToPixel((float)dp, context);
        }

        /// <summary>
        /// Converts Pixels to Dp (Integer Input)
        /// </summary>
        /// <param name="px">The Pixels</param>
        /// <param name="context">The context</param>
        public static float ConvertPixelsToDp(int px, Context context)
        {
            return ConvertPixelsToDp((float)px, context);
        }

        /// <summary>
        /// Converts Dp to Px (Float Input)
        /// </summary>
        /// <param name="dp">The dp to convert</param>
        /// <param name="context">The context</param>
        public static float ConvertDpToPixel(float dp, Context context)
        {
            // At 480 dpi the multiplier is 3, so 20dp gives 60px.
            return dp * GetMultiplier(context);
        }

        /// <summary>
        /// Gets the multiplier
        /// </summary>
        /// <param name="context">The context</param>
        private static float GetMultiplier(Context context)
        {
            // The multiplier is cached for the process from the first context asked. Later density
            // changes do not affect dp-to-pixel results.
            if (_multiplier.HasValue)
                return _multiplier.Value;

            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            // DensityDpi is an enum, so it is cast to int to get the dpi. 160 dpi is the Android
            // baseline, so 320 dpi gives 2.
            _multiplier = (int)displayMetrics.DensityDpi / 160f;

            return _multiplier.Value;
        }

        /// <summary>
        /// Converts Pixels to Dp (Float Input)
        /// </summary>
        /// <param name="px">The px to convert</param>
        /// <param name="context">The context</param>
        public static float ConvertPixelsToDp(float px, Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;

            // Unlike ConvertDpToPixel, this reads the density on every call and ignores the cache.
            // At 480 dpi, 90px gives 30dp.
            return px / ((int)displayMetrics.DensityDpi / 160f);
        }

        /// <summary>
        /// Extension method to set padding using a dp value
        /// </summary>
        /// <param name="view">The view on which padding needs to be set</param>
        /// <param name="padding">Padding in dp value</param>
        public static void SetPaddingDp(this View view, float padding)
        {
            // The cast truncates toward zero. At a multiplier of 1.5, 1.5dp gives 2.25, which
            // becomes 2px, and 0.5dp at a multiplier of 1 becomes 0px.
            int pixel = (int)ConvertDpToPixel(padding, view.Context);
            view.SetPadding(pixel, pixel, pixel, pixel);
        }

        /// <summary>
        /// Extension method to set padding using a dp value
        /// </summary>
        /// <param name="view">The view on which padding needs to be set</param>
        /// <param name="left">left padding in dp value</param>
        /// <param name="top">top padding in dp value</param>
        /// <param name="right">right padding in dp value</param>
        /// <param name="bottom">bottom padding in dp value</param>
        public static void SetPaddingDp(this View view, float left = 0, float top = 0, float right = 0, float bottom = 0)
        {
            view.SetPadding(
                (int)ConvertDpToPixel(left, view.Context),
                (int)ConvertDpToPixel(top, view.Context),
                (int)ConvertDpToPixel(right, view.Context),
                (int)ConvertDpToPixel(bottom, view.Context)
            );
        }

        /// <summary>
        /// Extension method to set padding using a dp value
        /// </summary>
        /// <param name="view">The view on which padding needs to be set</param>
        /// <param name="padding">Padding in dp value</param>
        public static void SetPaddingRelativeDp(this View view, float padding)
        {
            int pixel = (int)ConvertDpToPixel(padding, view.Context);
            // Start and end follow the layout direction, so they swap sides in right-to-left
            // layouts.
            view.SetPaddingRelative(pixel, pixel, pixel, pixel);
        }

        /// <summary>
        /// Extension method to set padding using a dp value
        /// </summary>
        /// <param name="view">The view on which padding needs to be set</param>
        /// <param name="start">start padding in dp value</param>
        /// <param name="top">top padding in dp value</param>
        /// <param name="end">end padding in dp value</param>
        /// <param name="bottom">bottom padding in dp value</param>
        public static void SetPaddingRelativeDp(this View view, float start, float top, float end, float bottom)
        {
            view.SetPaddingRelative(
                (int)ConvertDpToPixel(start, view.Context),
                (int)ConvertDpToPixel(top, view.Context),
                (int)ConvertDpToPixel(end, view.Context),
                (int)ConvertDpToPixel(bottom, view.Context)
            );
        }

        /// <summary>
        /// Extension method to set margin using a dp value
        /// </summary>
        /// <param name="param">The MarginLayoutParams on which margin needs to be set</param>
        /// <param name="context">The context on which params are currently</param>
        /// <param name="margin">Margin in dp value</param>
        public static void SetMarginDp(this ViewGroup.MarginLayoutParams param, Context context, float margin)
        {
            int pixel = (int)ConvertDpToPixel(margin, context);
            // Each side is converted and truncated separately.
            param.SetMargins(pixel, pixel, pixel, pixel);
        }

        /// <summary>
        /// Extension method to set margin using a dp value
        /// </summary>
        /// <param name="param">The MarginLayoutParams on which margin needs to be set</param>
        /// <param name="context">The context on which params are currently</param>
        /// <param name="left">left margin in dp value</param>
        /// <param name="top">top margin in dp value</param>
        /// <param name="right">right margin in dp value</param>
        /// <param name="bottom">bottom margin in dp value</param>
        public static void SetMarginDp(this ViewGroup.MarginLayoutParams param, Context context, float left, float top, float right, float bottom)
        {
            param.SetMargins(
                (int)ConvertDpToPixel(left, context),
                (int)ConvertDpToPixel(top, context),
                (int)ConvertDpToPixel(right, context),
                (int)ConvertDpToPixel(bottom, context)
            );
        }

        /// <summary>
        /// Extension method to set margins on the params. 
        /// </summary>
        /// <param name="param">The MarginLayoutParams on which margin has to be set.</param> 
        /// <param name="context">The context on which layout parameters are currently</param> 
        /// <param name="left">left margin in dp value</param>
        /// <param name="top">top margin in dp value</param>
        /// <param name="right">right margin in dp value</param>
        /// <param name="bottom">bottom margin in dp value</param>
        /// <returns>the current layout parameters for chaining</returns>
        public static T WithMarginsDp<T>(this T param, Context context, float left, float top, float right, float bottom) where T : ViewGroup.MarginLayoutParams
        {
            // The same params instance is returned, so calls can be chained onto a constructor.
            param.SetMargins((int)ConvertDpToPixel(left, context),
                (int)ConvertDpToPixel(top, context),
                (int)ConvertDpToPixel(right, context),
                (int)ConvertDpToPixel(bottom, context));
            return param;
        }
    }
}
