/*
 * Exposes the app's internal files folder and its external Pictures files folder as root
 * LocalFolderInfo objects with an empty relative path, building a new object on every access.
 */
using System;
using Weltador.Mobile.MWorkOrder.Utils;
using Android.App;
using Android.OS;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    public class LocalStorage : ILocalStorage
    {
        public ILocalFolderInfo PrivateStorage =>
            new LocalFolderInfo(Application.Context.FilesDir.AbsolutePath, string.Empty);
        public ILocalFolderInfo PublicStorage =>
            new LocalFolderInfo(Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath, string.Empty);
    }
}
