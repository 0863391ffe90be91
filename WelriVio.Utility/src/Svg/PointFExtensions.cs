/*
 * Writes an SvgPoint as "X Y" text using invariant culture, so decimals use a dot on every
 * machine.
 */
using System.Globalization;

namespace WelriVio.Utility.Svg
{
   public static class PointFExtensions
   {
      public static string ToSvgString(this SvgPoint p)
      {
         return $"{p.X.ToString(CultureInfo.InvariantCulture)} {p.Y.ToString(CultureInfo.InvariantCulture)}";
      }
   }
}
