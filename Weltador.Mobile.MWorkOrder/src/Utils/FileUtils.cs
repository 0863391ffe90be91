/*
 * Writes byte arrays into a Library folder that sits beside the Personal special folder and checks
 * whether a relative file exists there. The two image helpers build a relative path from a fixed
 * subfolder ("WO" or "Other"), an id and a name made from the current local time in sortable
 * "yyyy-MM-ddTHH:mm:ss" form plus the picture type. They then hand that path to
 * SaveFileToLibraryAsync, which creates any missing parent folder, writes the bytes and returns
 * the absolute path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;


namespace Weltador.Mobile.MWorkOrder.Utils
{
    public static class FileUtils
    {
        private static readonly string DocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// The ".." segment makes Library a sibling of the Personal folder; the path is kept
        /// unnormalised, so it still contains "..".
        /// </summary>
        private static readonly string LibraryPath = Path.Combine(DocumentsPath, "..", "Library");

        public static async Task<string> SaveFileToLibraryAsync(byte[] data, string filePath)
        {
            // If filePath is already rooted, Path.Combine returns it unchanged and the file is
            // written outside Library.
            filePath = Path.Combine(LibraryPath, filePath);
            CreateFolderIfNeeded(filePath);
            // FileMode.Create truncates an existing file, so saving to the same relative path
            // replaces the earlier content.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                await fileStream.WriteAsync(data, 0, data.Length);
            }
            return filePath;
        }

        public static bool IsFileOnDevice(string filename)
        {
            FileInfo fileInfo = new FileInfo(Path.Combine(LibraryPath, filename));
            return fileInfo.Exists;
        }

        public static async Task<string> SaveWorkOrderImageAsync(byte[] data, string woNo, PictureFileType type)
        {
            // The whole name is lowercased, including the enum name of type, and the name only
            // changes once per second.
            string filename = $"{DateTime.Now.ToString("s")}.{type}".ToLowerInvariant();
            var filePath = Path.Combine("WO", woNo, filename);
            return await SaveFileToLibraryAsync(data, filePath);
        }

        public static async Task<string> SaveSurveyImageAsync(byte[] data, string surveyId, PictureFileType type)
        {
            string filename = $"{DateTime.Now.ToString("s")}.{type}".ToLowerInvariant();
            var filePath = Path.Combine("Other", surveyId, filename);
            return await SaveFileToLibraryAsync(data, filePath);
        }


        public static void CreateFolderIfNeeded(string filePath)
        {
            // The file path is wrapped in DirectoryInfo only to take its Parent, the folder that
            // must exist before writing.
            DirectoryInfo fileDirectory = new DirectoryInfo(filePath).Parent;
            if (!fileDirectory.Exists)
            {
                Directory.CreateDirectory(fileDirectory.FullName);
            }
        }
    }
}
