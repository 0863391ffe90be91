/*
 * Exposes the private and public folders that local file paths are relative to.
 */
namespace WelriVio.Utility
{
    public interface ILocalStorage
    {
        ILocalFolderInfo PrivateStorage { get; }
        ILocalFolderInfo PublicStorage { get; }
    }
}
