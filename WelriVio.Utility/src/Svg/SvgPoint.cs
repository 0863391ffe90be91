/*
 * Mutable value type holding a float X and Y coordinate.
 */
namespace WelriVio.Utility.Svg
{
   public struct SvgPoint
   {
      public SvgPoint(float x, float y)
         : this()
      {
         X = x;
         Y = y;
      }

      public float X { get; set; }

      public float Y { get; set; }
   }
}
