/*
 * Placement of limit and offset text; Epilog aliases LimitFirstAtEnd.
 */
namespace WelriVio.Database
{
   public enum LimitPosition
   {
      LimitOnlyAtStart,
      LimitFirstAtEnd,
      OffsetFirstAtEnd,
      Epilog = LimitFirstAtEnd,
   }
}
