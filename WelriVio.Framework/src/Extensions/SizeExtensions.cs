/*
 * Maps control sizes from the Cpi metadata enumeration onto the UI layer's SizeHint values through
 * a single extension method.
 */
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;

namespace WelriVio.Framework.Extensions
{
    public static class SizeExtensions
    {
        /// <summary>
        /// Converts a <see cref="CpiControlSize"/> to a uma SizeHint.
        /// </summary>
        public static SizeHint ToSizeHint(this CpiControlSize cpiControlSize)
        {
            switch (cpiControlSize)
            {
                case CpiControlSize.Small:
                    return SizeHint.Small;

                case CpiControlSize.Large:
                    return SizeHint.Large;

                case CpiControlSize.FullWidth:
                    return SizeHint.FullWidth;

                // Medium is the fallback for any value not matched above, so every unlisted size
                // renders as medium.
                default:
                    return SizeHint.Medium;
            }
        }
    }
}
