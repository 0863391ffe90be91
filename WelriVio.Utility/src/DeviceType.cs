/*
 * Enumerates three device kinds: tablet, phone and desktop, numbered from zero.
 */
namespace WelriVio.Utility
{
   public enum DeviceType
   {
      Tablet,
      Phone,
      Desktop
   }
}
