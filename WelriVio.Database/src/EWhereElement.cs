/*
 * Identifies the concrete kind of each where element, including bracket markers and typed
 * comparisons.
 */
namespace WelriVio.Database
{
   public enum EWhereElement
   {
      Where, WhereN, PushBracket, PopBracket, WhereNNested,
      WhereAge, WhereEndDate, WhereBool, WhereInt, WhereLong, WhereExpression,
   }
}
