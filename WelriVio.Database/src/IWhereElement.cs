/*
 * One where clause item, with its kind and leading binding connective.
 */
namespace WelriVio.Database
{
   public interface IWhereElement : IWriteSql
   {
      EWhereElement Kind { get; }
      EOperand Operand { get; }
   }
}
