/*
 * Straight segment passed to AddLine; its "L" text gives only the end point, since SVG takes the
 * start from the current point.
 */
namespace WelriVio.Utility.Svg
{
   public sealed class SvgLineSegment : SvgPathSegment
   {
      public SvgLineSegment(SvgPoint start, SvgPoint end)
      {
         Start = start;
         End = end;
      }

      public override void AddToPath(IPathCreator pathCreator)
      {
         pathCreator.AddLine(Start, End);
      }

      public override string ToString()
      {
         return $"L{End.ToSvgString()}";
      }
   }
}
