/*
 * File picker value kinds: PickedFile (the zero default), ByteArray or PickedFileArray.
 */
namespace WelriVio.UI.Fields
{
    public enum FilePickerValueType
    {
        PickedFile = 0,
        ByteArray,
        PickedFileArray,
    }
}
