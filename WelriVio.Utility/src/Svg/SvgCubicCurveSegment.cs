/*
 * Cubic Bézier segment holding a start, two control points and an end; AddToPath passes all four
 * to AddBezier in that order, and ToString writes the SVG "C" form.
 */
namespace WelriVio.Utility.Svg
{
   public sealed class SvgCubicCurveSegment : SvgPathSegment
   {
      public SvgCubicCurveSegment(SvgPoint start, SvgPoint firstControlPoint, SvgPoint secondControlPoint, SvgPoint end)
      {
         Start = start;
         End = end;
         FirstControlPoint = firstControlPoint;
         SecondControlPoint = secondControlPoint;
      }

      public SvgPoint FirstControlPoint { get; set; }

      public SvgPoint SecondControlPoint { get; set; }

      public override void AddToPath(IPathCreator pathCreator)
      {
         pathCreator.AddBezier(Start, FirstControlPoint, SecondControlPoint, End);
      }

      public override string ToString()
      {
         // Start is left out because an SVG C command begins at the current point, the end of the
         // previous segment.
         return $"C{FirstControlPoint.ToSvgString()} {SecondControlPoint.ToSvgString()} {End.ToSvgString()}";
      }
   }
}
