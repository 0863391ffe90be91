/*
 * Close-path segment: closes the current figure on the path creator and prints as SVG "z".
 */
namespace WelriVio.Utility.Svg
{
   public sealed class SvgClosePathSegment : SvgPathSegment
   {
      public override void AddToPath(IPathCreator pathCreator)
      {
         pathCreator.CloseFigure();
      }

      public override string ToString()
      {
         return "z";
      }
   }
}
