using WelriVio.Data;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace WelriVio.Services.Attachments
{
   /// <summary>
   /// Owns the wrapped stream and disposes it along with itself; a null stream is allowed.
   /// </summary>
   public sealed class ReponseStream : IDisposable
   {
      public Stream Stream { get; set; }

      public void Dispose()
      {
         Stream?.Dispose();
      }
   }

   public static class AttachmentCommsExtensions
   {
      /// <summary>
      /// Downloads a file that may be large.
      /// </summary>
      public async static Task DownloadFile(this IAttachmentComms comms, string resourceName, Dictionary<string,object> queryParams, ILocalFileInfo to)
      {
         // Temporary download file path
         var tempFile = await (await to.GetFolderInfoAsync()).GetFileInfoAsync(Guid.NewGuid().ToString("N")+".tmp");
         
         try
         {
            if (await tempFile.ExistsAsync())
            {
               await tempFile.DeleteAsync();
            }

            using (var response = await comms.DownloadFile(resourceName, queryParams))
            {
               await tempFile.WriteStreamAsync(response.Stream);
            }

            if (await to.ExistsAsync())
            {
               await to.DeleteAsync(); // RenameAsync won't overwrite so delete the to location just before move
            }

            //Move temp file to the target location
            await tempFile.RenameAsync(Path.GetFileName(to.FilePath));

            // The finished file is made read-only; this runs after the rename, so the temporary
            // file is already the target.
            await tempFile.SetReadOnly();
         }
         catch
         {
            // Delete temporary file on any error.
            try
            {
               // Clean-up errors are swallowed so that the original download error is the one
               // rethrown.
               if (await tempFile.ExistsAsync())
               {
                  await tempFile.DeleteAsync();
               }
            }
            catch
            {
            }

            // A bare throw keeps the original exception and its stack trace.
            throw;
         }
      }
   }
}
