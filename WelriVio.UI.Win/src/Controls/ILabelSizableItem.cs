/*
 * Declares readable and writable top and left SizingGroup properties for an item.
 */
namespace WelriVio.UI.Controls
{
    public interface ILabelSizableItem
    {
        SizingGroup TopSizingGroup { get; set; }

        SizingGroup LeftSizingGroup { get; set; }
    }
}
