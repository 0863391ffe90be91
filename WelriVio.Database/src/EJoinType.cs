/*
 * Join kinds that an IJoinSpec reports through its JoinType property.
 */
namespace WelriVio.Database
{
   public enum EJoinType
   {
      Inner, LeftOuter, RightOuter, FullOuter
   }
}
