/*
 * Declares async text scanning and QR-code creation returning bytes at a given height and width.
 */
using System.Threading.Tasks;

namespace WelriVio.Utility
{
    public interface IBarcodeService
    {
        Task<string> ScanTextAsync();

        Task<byte[]> CreateQRCode(string data, int height, int width);
    }
}
