/*
 * Image viewer entry type that marks a picked file as a document.
 */
using WelriVio.UI.Services;

namespace WelriVio.Framework.UI.Images
{
  public class DocumentItem : ImageViewerItem
  {
    public DocumentItem()
    {
    }

    public DocumentItem(PickedFile pickedFile) : base(pickedFile)
    {
    }
  }
}
