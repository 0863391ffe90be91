/*
 * Two display positions; FromBeginning is 0 and so the default value.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum EFormDisplayPosition
    {
        FromBeginning,
        AtEnd
    }
}
