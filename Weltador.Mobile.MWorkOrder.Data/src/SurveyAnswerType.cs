/*
 * Twenty-six answer kinds, YesNo 0 through Text 25; only the first three carry ServerValue
 * strings.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SurveyAnswerType
    {
        /// <summary>
        /// Each of these strings differs from its name: upper-case with a slash or hyphen, such as
        /// "YES/NO".
        /// </summary>
        [ServerValue("YES/NO")]
        YesNo,
        [ServerValue("MULTI-CHOICE")]
        MultiChoice,
        [ServerValue("OPEN-ENDED")]
        OpenEnded,
        Numerical,
        Statement,
        Picture,
        Signature,
        Survey,
        Date,
        Time,
        DateTime,
        AnswerDate,
        AnswerDateTime,
        AnswerTime,
        Image,
        Instruction,
        Integer,
        LOVA,
        LOVP,
        Link,
        LongText,
        MultiplePictures,
        No,
        Numeric,
        Radio,
        Text
    }
}
