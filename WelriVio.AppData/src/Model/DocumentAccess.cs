/*
 * Upper-case access level strings, stored as static readonly fields rather than constants.
 */
namespace WelriVio.AppData.Model
{
   public static class DocumentAccess
   {
      public static readonly string Edit = "EDIT";
      public static readonly string View = "VIEW";
      public static readonly string Admin = "ADMIN";
   }
}
