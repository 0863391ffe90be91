/*
 * Distinguishes a table referenced by name from one given by a nested select.
 */
namespace WelriVio.Database
{
   public enum ETableSpec
   {
      Name,
      Select,
   }

}
