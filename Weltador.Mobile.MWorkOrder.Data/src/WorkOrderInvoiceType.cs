/*
 * FixedLine carries "FL" and AsReported "AR"; Fwo, Minq and Maxq carry none.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum WorkOrderInvoiceType
    {
        [ServerValue("FL")]
        FixedLine,
        Fwo,
        [ServerValue("AR")]
        AsReported,
        Minq,
        Maxq
    }
}
