/*
 * Approved (0) carries "2" and NotApproved (1) carries "1"; FALSE and TRUE carry none.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum TechnicalObjRefApproved
    {
        [ServerValue("2")]
        Approved,
        [ServerValue("1")]
        NotApproved,
        FALSE,
        TRUE
    }
}
