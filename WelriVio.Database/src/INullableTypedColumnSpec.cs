/*
 * Typed column that also says whether a value is mandatory.
 */
namespace WelriVio.Database
{
   public interface INullableTypedColumnSpec : ITypedColumnSpec
   {
      bool Mandatory { get; }
   }
}
