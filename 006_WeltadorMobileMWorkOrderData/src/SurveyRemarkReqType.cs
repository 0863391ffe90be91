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
        No,
        NoAnswer,
        NoSuggestion,
        OptionalWithSuggestion,
        RequiredWithSuggestion,
        Yes
    }
}
