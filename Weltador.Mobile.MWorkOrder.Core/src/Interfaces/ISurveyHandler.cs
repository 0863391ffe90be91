/*
 * Declares asynchronous creation of a survey runner for an entry point, optionally given a list of
 * survey ids.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface ISurveyHandler
    {
        Task<ISurveyRunner> GetSurveyRunnerAsync(SurveyEntryPoint entryPoint);

        Task<ISurveyRunner> GetSurveyRunnerAsync(SurveyEntryPoint entryPoint, params string[] surveyIds);
    }
}
