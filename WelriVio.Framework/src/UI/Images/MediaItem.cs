/*
 * Image viewer entry type that marks a picked file as a media item.
 */
using WelriVio.UI.Services;

namespace WelriVio.Framework.UI.Images
{
  public class MediaItem : ImageViewerItem
  {
    public MediaItem()
    {
    }

    public MediaItem(PickedFile pickedFile) : base(pickedFile)
    {
    }
  }
}
