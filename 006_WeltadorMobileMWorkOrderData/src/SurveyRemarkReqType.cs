using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// NA maps to "N_A". The other members have no ServerValue attribute.
    /// </summary>
    public enum SurveyRemarkReqType
    {
        OnYes,
        OnNo,
        [ServerValue("N_A")]
        NA,
        Both,
        Always,
        NO_Required,
        No,
        NoAnswer,
        NoSuggestion,
        Optional,
        OptionalWithSuggestion,
        RequiredWithSuggestion,
        YESNO_Required,
        YES_Required,
        Yes
    }
}
