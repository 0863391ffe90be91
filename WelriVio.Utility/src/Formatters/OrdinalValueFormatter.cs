/*
 * A single shared formatter that turns any value into text through ObjectConverter.ToString; the
 * private constructor leaves the static Instance as the way to obtain it.
 */
namespace WelriVio.Utility.Formatters
{
   public sealed class OrdinalValueFormatter : IValueFormatter
   {
      public string Format(object value)
      {
         return ObjectConverter.ToString(value);
      }

      public static OrdinalValueFormatter Instance { get; } = new OrdinalValueFormatter();

      private OrdinalValueFormatter()
      {
      }
   }
}
