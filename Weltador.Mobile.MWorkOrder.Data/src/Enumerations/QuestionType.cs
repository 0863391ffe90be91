/*
 * Six question kinds, Intro 0 to Group 5; V equals Question (1) and FinalStatement equals Final
 * (3).
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum QuestionType
    {
        Intro,
        Question,
        QuestionTerm,
        Final,
        Loop,
        Group,
        V = Question,
        FinalStatement = Final
    }
}
