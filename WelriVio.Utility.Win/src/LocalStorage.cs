using System;
using Windows.ApplicationModel;
using Windows.Storage;

namespace WelriVio.Utility
{
    /// <summary>
    /// Class that provides access to private and public storage
    /// </summary>
    public sealed class LocalStorage : ILocalStorage
    {
        /// <summary>
        /// Gets the info class that represents the private storage area for the calling application.
        /// No files are exposed to the end-user.  Files are not available to other applications.
        /// </summary>
        public ILocalFolderInfo PrivateStorage
        {
            // A fresh wrapper on each access, with an empty subfolder name for the folder root.
            get { return new LocalFolderInfo(ApplicationData.Current.LocalFolder, String.Empty); }
        }

        /// <summary>
        /// Gets the info class that represents the public package file storage area.
        /// Picture library is the default, although the Package.DisplayName is used to group the files
        /// </summary>     
        public ILocalFolderInfo PublicStorage
        {
            // Files go under a subfolder named after the package display name in the Pictures
            // library, so the app needs access to that library.
            get { return new LocalFolderInfo(KnownFolders.PicturesLibrary, Package.Current.DisplayName); }          
        }
    }
}
