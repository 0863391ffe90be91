/*
 * Only NA carries a string, "N_A", the same as SurveyRemarkReqType.NA.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SurveyTerminateQueType
    {
        OnYes,
        OnNo,
        [ServerValue("N_A")]
        NA
    }
}
