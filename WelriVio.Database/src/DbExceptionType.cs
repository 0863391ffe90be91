/*
 * Database error categories; Mandatory is an alias equal to NotNullConstraintFailed.
 */
namespace WelriVio.Database
{
   public enum DbExceptionType
   {
      Unknown,
      NotNullConstraintFailed,
      KeyValueNotFound,
      Mandatory = NotNullConstraintFailed,
   }
}
