/*
 * Builds survey runners for an entry point: it fetches the surveys for that point, can narrow them
 * to given survey ids, and decides whether the runner may show pictures. The runner gets the
 * services this handler was built with.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public class SurveyHandler : ISurveyHandler
    {
        private readonly ILogger _logger;
        private readonly IDataHandler _data;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUser _user;
        private readonly IPictureHandler _pictureHandler;
        private readonly IAppParameters _appParams;

        public SurveyHandler(ILogger logger,IDataHandler data, IUpdateHandler updateHandler, IUser user, IPictureHandler pictureHandler,
            IAppParameters appParams)
        {
            _logger = logger;
            _data = data;
            _updateHandler = updateHandler;
            _user = user;
            _pictureHandler = pictureHandler;
            _appParams = appParams;
        }

        public Task<ISurveyRunner> GetSurveyRunnerAsync(SurveyEntryPoint entryPoint)
        {
            // Passing null means no id filter, so every survey the data handler returns for the
            // entry point is used.
            return this.GetSurveyRunnerAsync(entryPoint, null);
        }

        public async Task<ISurveyRunner> GetSurveyRunnerAsync(SurveyEntryPoint entryPoint, params string[] surveyIds)
        {
            var surveys = await this._data.GetSurveysAsync(entryPoint, true);
            if (surveyIds != null)
            {
                // Ids that match no survey are dropped silently; an empty id array leaves no
                // surveys.
                surveys = surveys.Where(x => surveyIds.Contains(x.Survey.SurveyId)).ToArray();
            }
            // Pictures are hidden only when adding a work incident that has no work order yet
            // (WoNo 0); every other case shows them.
            var showPicture = entryPoint.Workflow != MobileWorkflowType.AddWorkIncident || entryPoint.WoNo != 0;

            return new SurveyRunner(this._logger, this._data, this._updateHandler, this._user, this._pictureHandler, entryPoint, surveys, showPicture,
                this._appParams);

        }
    }
}
