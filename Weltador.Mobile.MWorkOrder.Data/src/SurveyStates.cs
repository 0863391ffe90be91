/*
 * Four survey states, Planned 0 through Closed 3, each carrying a string equal to its name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SurveyStates
    {
        [ServerValue("Planned")]
        Planned,
        [ServerValue("Approved")]
        Approved,
        [ServerValue("Published")]
        Published,
        [ServerValue("Closed")]
        Closed
    }
}
