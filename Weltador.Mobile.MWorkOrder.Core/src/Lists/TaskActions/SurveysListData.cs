using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// Holds the data of surveys related to execution instances retrieved from the specified <see cref="IDataHandler"/>.
    /// It also has the capability to sort the list, refresh it and summary modifications can be performed through
    /// this class.
    /// </summary>
    public class SurveysListData : ListData<SurveySummary>
    {
        #region Fields

        private readonly IDataHandler _data;
        private readonly IAppNavigationService _navigationService;
        private long? _executionInstanceSeq;
        private long? _taskSeq;
        private long? _mobileWorkOrderSeq;
        private SurveyEntryPoint _entryPoint;
        #endregion

        #region Constructors
        //==============================================================

        public SurveysListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator, IAppNavigationService navigationService)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _navigationService = navigationService;
            // Sorting is switched off, so surveys keep the order returned by the data handler.
            Items.Sort = null;
        }        

        #endregion

        #region Update members
        //==============================================================

        /// <summary>
        /// Loads the data the specified entrypoint.
        /// </summary>
        public Task LoadAsync(SurveyEntryPoint entryPoint)
        {
            // The entry point is always replaced; the sequence fields are taken from it when it
            // names an execution instance and are cleared otherwise, as they affect
            // OpenSurveyAsync.
            _entryPoint = entryPoint;
            // Dereferences entryPoint, so a null entry point throws here rather than emptying the
            // list.
            if (_entryPoint.ExecutionInstanceSeq != null)
            {
                _executionInstanceSeq = _entryPoint.ExecutionInstanceSeq;
                _taskSeq = _entryPoint.TaskSeq;
                _mobileWorkOrderSeq = entryPoint.MobileWorkOrderSeq;
            }
            else
            {
                _executionInstanceSeq = null;
                _taskSeq = null;
                _mobileWorkOrderSeq = null;
            }

            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // Reached only before any LoadAsync call, given the dereference above.
            if (_entryPoint == null)
            {
                Items.Clear();
                return;
            }

            var surveys = await _data.GetSurveysAsync(_entryPoint, false);
            // Add all summaries
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (MobileSurvey survey in surveys)
                {
                    Items.Add(new SurveySummary(survey, _entryPoint));
                }
            }
        }

        /// <summary>
        /// Gets the corresponding templates and opens the Survey Form
        /// </summary>
        public async Task OpenSurveyAsync(SurveySummary summary)
        {
            SurveyNavParam param = null;
            // With an execution instance loaded, a filled-in survey reopens against a freshly
            // built task entry point rather than the summary's own one.
            if (summary.SelectableSurvey.Survey != null && _executionInstanceSeq != null)
            {
                param = SurveyNavParam.ForSurveyEntryPoint(SurveyEntryPoint.ForExecutionInstance(_executionInstanceSeq,
                                                     _taskSeq, _mobileWorkOrderSeq, MobileWorkflowType.WorkAssignment),
                                                     summary.Survey.SurveyId);
            }
            else if (summary.SelectableSurvey.Survey == null)
            {
                // No survey yet, so the summary's entry point opens without a survey id.
                param = SurveyNavParam.ForSurveyEntryPoint(summary.SelectableSurvey.EntryPoint);
            }
            else
            {
                param = SurveyNavParam.ForSurveyEntryPoint(summary.SelectableSurvey.EntryPoint,
                                                      summary.Survey.SurveyId);
            }
            await _navigationService.RunSurveysAsync(param);
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            // Update the list when necessary.
            if (args.ChangeSet.HasChanges<SurveyRow>())
            {
                await UpdateAsync();
            }
        }

        #endregion
    }
}
