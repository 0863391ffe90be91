/*
 * Three picture formats; JPG is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum PictureFileType
    {
        JPG,
        PNG,
        Original
    }
}
