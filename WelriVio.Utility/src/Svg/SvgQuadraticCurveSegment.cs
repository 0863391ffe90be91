/*
 * Quadratic Bézier segment with one control point, drawn by handing the path creator the
 * equivalent cubic through AddBezier; ToString writes the SVG "Q" form with the control point and
 * end, the start being implied by the current point.
 */
namespace WelriVio.Utility.Svg
{
   public sealed class SvgQuadraticCurveSegment : SvgPathSegment
   {
      public SvgQuadraticCurveSegment(SvgPoint start, SvgPoint controlPoint, SvgPoint end)
      {
         Start = start;
         ControlPoint = controlPoint;
         End = end;
      }

      public SvgPoint ControlPoint { get; set; }

      private SvgPoint FirstControlPoint
      {
         get
         {
            // Raising a quadratic to a cubic gives controls Start + 2/3(C − Start) and C + 1/3(End
            // − C); e.g. start (0,0), control (3,3), end (6,0) give (2,2) here and (4,2) below.
            var x = Start.X + (ControlPoint.X - Start.X) * 2.0F / 3.0F;
            var y = Start.Y + (ControlPoint.Y - Start.Y) * 2.0F / 3.0F;
            return new SvgPoint(x, y);
         }
      }

      private SvgPoint SecondControlPoint
      {
         get
         {
            var x = ControlPoint.X + (End.X - ControlPoint.X) / 3.0F;
            var y = ControlPoint.Y + (End.Y - ControlPoint.Y) / 3.0F;
            return new SvgPoint(x, y);
         }
      }

      public override void AddToPath(IPathCreator pathCreator)
      {
         pathCreator.AddBezier(Start, FirstControlPoint, SecondControlPoint, End);
      }

      public override string ToString()
      {
         return $"Q{ControlPoint.ToSvgString()} {End.ToSvgString()}";
      }
   }
}
