using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// NA maps to "N_A". The other members have no ServerValue attribute. Yes, No and Always are
    /// the names the phone's yes/no card reads for OnYes, OnNo and Both.
    /// </summary>
    public enum SurveyRemarkReqType
    {
        OnYes,
        OnNo,
        [ServerValue("N_A")]
        NA,
        Both,
        NoAnswer,
        NoSuggestion,
        OptionalWithSuggestion,
        RequiredWithSuggestion,
        Yes = OnYes,
        No = OnNo,
        Always = Both
    }
}
