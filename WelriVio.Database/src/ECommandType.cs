/*
 * Kinds of SQL command, covering select variants, insert, update and deletes.
 */
namespace WelriVio.Database
{
   public enum ECommandType
   {
      Select,
      SelectDistinct,
      SelectFirst,
      Insert,
      Delete,
      Update,
      DeleteFirst
   }
}
