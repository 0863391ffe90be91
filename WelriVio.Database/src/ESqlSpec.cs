/*
 * Statement kind an ISqlSpec reports, one each for select, insert, update and delete.
 */
namespace WelriVio.Database
{
   public enum ESqlSpec
   {
      Select,
      Insert,
      Update,
      Delete
   }
}
