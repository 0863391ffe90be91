/*
 * Holds fixed image limits: a maximum dimension, a byte budget and whether existing device media
 * may be chosen. It also holds a descending list of compression rates from 1 to 0.01.
 */
using System.Collections.Generic;

namespace WelriVio.UI.Services
{
  public sealed class ImageOptions
  {
    public ImageOptions(int maxDimension, int maxBytes, bool isExistingDeviceMediaAllowed)
    {
      MaxDimension = maxDimension;
      MaxBytes = maxBytes;
      IsExistingDeviceMediaAllowed = isExistingDeviceMediaAllowed;
    }

    public int MaxDimension { get; }
    public int MaxBytes { get; }
    public IReadOnlyList<float> CompressionRates { get; } = new[] { 1, 0.95f, 0.9f, 0.8f, 0.75f, 0.6f, 0.45f, 0.3f, 0.1f, 0.01f };
    public bool IsExistingDeviceMediaAllowed { get; }
  }
}
