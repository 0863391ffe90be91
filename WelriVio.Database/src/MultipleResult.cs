/*
 * Summary outcome returned by the batch row operations of IDbRowHandler.
 */
namespace WelriVio.Database
{
   public enum MultipleResult
   {
      Success,
      PartialFailure,
      Failure
   }
}
