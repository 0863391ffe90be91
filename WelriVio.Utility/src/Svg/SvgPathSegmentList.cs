using System.Collections.Generic;

namespace WelriVio.Utility.Svg
{
   public class SvgPathSegmentList : List<SvgPathSegment>
   {
      /// <summary>
      /// The most recently added segment, or null when the list is empty.
      /// </summary>
      public SvgPathSegment Last
      {
         get { return Count > 0 ? this[Count - 1] : null; }
      }
   }
}
