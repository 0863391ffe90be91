/*
 * Five requisition states, Planned 0 to PartiallyAuthorized 4; only PartiallyAuthorized carries a
 * spaced string, "Partially Authorized".
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PurchaseRequisitionStates
    {
        [ServerValue("Planned")]
        Planned,
        [ServerValue("Released")]
        Released,
        [ServerValue("Authorized")]
        Authorized,
        [ServerValue("Closed")]
        Closed,
        [ServerValue("Partially Authorized")]
        PartiallyAuthorized
    }
}
