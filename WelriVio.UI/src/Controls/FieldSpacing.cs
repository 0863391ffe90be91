/*
 * Field spacing: Top (the zero default), Bottom, Both or None.
 */
namespace WelriVio.UI.Controls
{
    public enum FieldSpacing
    {
        Top = 0,
        Bottom,
        Both,
        None,
    }
}
