/*
 * Case conversion applied to a member's text.
 */
namespace WelriVio.Database
{
   public enum TextFormats
   {
      None,
      Uppercase,
      Lowercase
   }
}
