/*
 * Seven requisition-line states, Planned 0 to ChangeOrderCreated 6; the first three strings equal
 * their names, the rest contain spaces.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PurchaseReqLineStates
    {
        [ServerValue("Planned")]
        Planned,
        [ServerValue("Released")]
        Released,
        [ServerValue("Authorized")]
        Authorized,
        [ServerValue("Request Created")]
        RequestCreated,
        /// <summary>
        /// PoCreated carries "PO Created", with PO upper-case and a space.
        /// </summary>
        [ServerValue("PO Created")]
        PoCreated,
        [ServerValue("Partially Authorized")]
        PartiallyAuthorized,
        [ServerValue("Change Order Created")]
        ChangeOrderCreated
    }
}
