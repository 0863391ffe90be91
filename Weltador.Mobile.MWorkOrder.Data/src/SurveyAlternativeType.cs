/*
 * Only MultiChoice carries a string, "MULTI-CHOICE", the same as in SurveyAnswerType.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SurveyAlternativeType
    {
        Categorized,
        [ServerValue("MULTI-CHOICE")]
        MultiChoice,
        Scaling
    }
}
