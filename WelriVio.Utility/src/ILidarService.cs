using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Utility
{
    /// <summary>
    /// Distance measurement through the device's LIDAR.
    /// </summary>
    public interface ILidarService
    {
        /// <summary>
        /// Whether to automatically attach media to active component.
        /// </summary>
        bool AllowAutomaticMediaAttachment { get; set; }

        /// <summary>
        /// Check if device supports LIDAR feature.
        /// </summary>
        /// <returns>True if device supports LIDAR feature otherwise false.</returns>
        bool IsLidarCapableDevice();

        /// <summary>
        /// Measure distance using the LIDAR feature of the device.
        /// </summary>
        /// <returns>Dictionary containing image and model paths of all static shots taken.</returns>
        Task<Dictionary<string, byte[]>> MeasureDistanceAsync(string unit);
    }
}
