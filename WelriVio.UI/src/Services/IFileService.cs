using System.Threading.Tasks;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// Opens files with the platform's apps.
    /// </summary>
    public interface IFileService
    {
        Task LaunchFileAsync(PickedFile file);
    }
}
