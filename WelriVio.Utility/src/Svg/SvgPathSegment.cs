/*
 * Base for path segments: each has a start and end point and adds itself to an IPathCreator.
 */
namespace WelriVio.Utility.Svg
{
   public abstract class SvgPathSegment
   {
      public abstract void AddToPath(IPathCreator pathCreator);

      protected SvgPathSegment()
      {
      }

      protected SvgPathSegment(SvgPoint start, SvgPoint end)
      {
         Start = start;
         End = end;
      }

      public SvgPoint Start { get; set; }
      public SvgPoint End { get; set; }

      public SvgPathSegment Clone()
      {
         // A shallow memberwise copy; since SvgPoint is a struct, the copy's points can be changed
         // without affecting the original.
         return this.MemberwiseClone() as SvgPathSegment;
      }
   }
}
