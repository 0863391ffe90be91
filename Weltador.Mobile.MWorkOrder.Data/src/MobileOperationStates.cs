/*
 * Seven operation states, New 0 through Finished 6, each carrying a ServerValue string equal to
 * its name; appending keeps existing ordinals.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileOperationStates
    {
        [ServerValue("New")]
        New,
        [ServerValue("Cancelled")]
        Cancelled,
        [ServerValue("Released")]
        Released,
        [ServerValue("OnHold")]
        OnHold,
        [ServerValue("Started")]
        Started,
        [ServerValue("WorkDone")]
        WorkDone,
        [ServerValue("Finished")]
        Finished
    }
}
