using System.IO;

namespace WelriVio.AppData.Attachments
{
   public static class AttachmentFolders
   {
      /// <summary>
      /// Name of the folder name for media
      /// </summary>
      private const string MediaFolderName = "Media";

      /// <summary>
      /// Name of the folder name for documents
      /// </summary>
      private const string DocumentsFolderName = "Documents";

      /// <summary>
      /// Name of the folder name for Attachments
      /// </summary>
      private const string AttachmentsFolderName = "Attachments";

      /// <summary>
      /// Relative folder name such as "Attachments_3" for dbId 3; callers decide the root it is
      /// combined with.
      /// </summary>
      public static string GetAttachmentsFolderPath(int dbId)
      {
         return "Attachments_" + dbId.ToString();
      }

      public static string GetMediaFolderPath(int dbId)
      {
         // Media and documents sit as subfolders of the per-database attachments folder, for
         // example Attachments_3/Media.
         return Path.Combine(GetAttachmentsFolderPath(dbId), MediaFolderName);
      }

      public static string GetDocumentsFolderPath(int dbId)
      {
         return Path.Combine(GetAttachmentsFolderPath(dbId), DocumentsFolderName);
      }
   }
}
