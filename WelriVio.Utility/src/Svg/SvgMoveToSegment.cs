/*
 * Move-to segment whose start and end are the same point; it starts a new figure there and prints
 * as "M x y".
 */
namespace WelriVio.Utility.Svg
{
   public class SvgMoveToSegment : SvgPathSegment
   {
      public SvgMoveToSegment(SvgPoint moveTo)
      {
         Start = moveTo;
         End = moveTo;
      }

      public override void AddToPath(IPathCreator pathCreator)
      {
         pathCreator.StartFigure(Start, End);
      }

      public override string ToString()
      {
         return $"M{Start.ToSvgString()}";
      }
   }
}
