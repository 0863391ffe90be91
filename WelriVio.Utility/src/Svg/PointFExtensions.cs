namespace WelriVio.Utility.Svg
{
   public static class PointFExtensions
   {
      public static string ToSvgString(this SvgPoint p)
      {
         return $"{p.X.ToString()} {p.Y.ToString()}";
      }
   }
}
