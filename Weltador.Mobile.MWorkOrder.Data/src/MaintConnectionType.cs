/*
 * Eight connection kinds; Equipment is 0, Prjworkpackage is 7.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MaintConnectionType
    {
        Equipment,
        Vim,
        Category,
        Pld,
        Cmpunt,
        Linast,
        Tooleq,
        Prjworkpackage
    }
}
