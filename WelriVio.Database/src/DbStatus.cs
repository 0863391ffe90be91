/*
 * Database states; the last four names alias the first four, so IsOpen equals Valid.
 */
namespace WelriVio.Database
{
   public enum DbStatus
   {
      FileNotFound,
      Unauthorized,
      Invalid,
      Valid,
      Nonexistent = FileNotFound,
      NotEncrypted = Unauthorized,
      IsClosed = Invalid,
      IsOpen = Valid
   }
}
