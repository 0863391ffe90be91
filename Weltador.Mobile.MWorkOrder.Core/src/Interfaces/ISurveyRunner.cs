/*
 * Declares stepping through a survey from an entry point. Questions are fetched while more remain,
 * answers are saved, cancelled or read back, and the survey is then completed or partially saved
 * into an AnswerSet.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface ISurveyRunner
    {
        SurveyEntryPoint EntryPoint { get; }

        QuestionData GetNextQuestion();

        bool HasNextQuestion();

        AnswerData GetPreviousAnswer(QuestionData question);

        bool SaveAnswer(QuestionData question, AnswerData answer);

        bool CancelLastQuestion(bool removeAnswer);

        Task<AnswerSet> CompleteSurvey();

        Task<AnswerSet> PartialSave();

        bool IsAutoCompleteAllowed();

        bool IsPartialSaveAllowed();
    }
}
