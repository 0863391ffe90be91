using System.IO;
using System.Text;
using Android.StandIn;
using WelriVio.Scanning.Android.Services;
using Xunit;
using ZXing;
using ZXing.QrCode;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>Job 23: without a scanner SDK key the barcode service scans with ZXing.</summary>
    [Collection("Android")]
    public class BarcodeTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("null")]
        [InlineData("*")]
        [InlineData("<app key>")]
        public void WithoutAnAppKeyTheZXingScannerReadsTheCode(string appKey)
        {
            using var device = AndroidTestHost.Start();
            var host = AndroidTestHost.Launch<HostActivity>();
            var picture = WriteQrPicture("WO-1042");
            var service = new EvsanixBarcodeService(host, appKey);

            var scan = AndroidTestHost.OnUi(() => service.ScanTextAsync());
            Assert.Same(host, Device.CurrentActivity);
            Driver.Type("picture file to scan", picture);
            Driver.DialogButton("Scan");

            Assert.True(scan.IsCompleted);
            Assert.Equal("WO-1042", scan.Result);
            service.Dispose();
            AndroidTestHost.AssertNoCrash();
        }

        /// <summary>The camera's picture: a binary PGM of the QR code, 4 pixels a module with a quiet zone.</summary>
        private static string WriteQrPicture(string text)
        {
            var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 0, 0);
            const int scale = 4, quiet = 16;
            var w = matrix.Width * scale + 2 * quiet;
            var h = matrix.Height * scale + 2 * quiet;
            var pixels = new byte[w * h];
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++)
                {
                    var mx = (x - quiet) / scale;
                    var my = (y - quiet) / scale;
                    var dark = x >= quiet && y >= quiet && mx < matrix.Width && my < matrix.Height && matrix[mx, my];
                    pixels[y * w + x] = dark ? (byte)0 : (byte)255;
                }
            var path = Path.Combine(Path.GetTempPath(), "mwo-qr-" + System.Guid.NewGuid().ToString("N") + ".pgm");
            using (var file = File.Create(path))
            {
                var header = Encoding.ASCII.GetBytes("P5\n" + w + " " + h + "\n255\n");
                file.Write(header, 0, header.Length);
                file.Write(pixels, 0, pixels.Length);
            }
            return path;
        }
    }
}
