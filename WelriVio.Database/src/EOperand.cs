/*
 * Binding connective of a where element: None, And or Or.
 */
namespace WelriVio.Database
{
   public enum EOperand
   {
      None,
      And,
      Or
   }
}
