using System.Threading.Tasks;

namespace WelriVio.Utility
{
    /// <summary>
    /// Path helpers for the data source. The string passed in is read as a path or file name.
    /// </summary>
    public interface IDataSourceHelper
    {
        /// <summary>
        /// Gets the temporary directory path
        /// </summary>
        /// <returns>The path to the directory</returns>
        string GetTemporyDir();

        /// <summary>
        /// Only reports whether the file exists. Nothing is created.
        /// </summary>
        bool FileExists(string value);
        Task DeleteFileAsync(string value);
        string Normalise(string value);
        string GetPath(string value);
    }
}
