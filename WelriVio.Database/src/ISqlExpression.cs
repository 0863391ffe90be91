namespace WelriVio.Database
{
   /// <summary>
   /// A free SQL expression, written in place of a column, a join condition or a where element.
   /// </summary>
   public interface ISqlExpression : IWriteSql
   {
   }
}
