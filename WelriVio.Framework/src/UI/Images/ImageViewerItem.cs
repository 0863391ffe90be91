/*
 * Base for image viewer entries: holds a picked file and an image object, and exposes the picked
 * file's name.
 */
using WelriVio.UI.Observables;
using WelriVio.UI.Services;

namespace WelriVio.Framework.UI.Images
{
  public abstract class ImageViewerItem : ObservableBase
  {
    public PickedFile PickedFile { get; set; }
    public object Image { get; set; }

    /// <summary>
    /// Null when no file has been picked.
    /// </summary>
    public virtual string FileName => PickedFile?.FileName;


    public ImageViewerItem()
    {
    }

    public ImageViewerItem(PickedFile pickedFile)
    {
      PickedFile = pickedFile;
    }
  }
}
