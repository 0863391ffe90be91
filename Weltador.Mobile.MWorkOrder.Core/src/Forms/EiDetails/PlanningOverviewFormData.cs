/*
 * Shows the allocated start and finish of a work task's execution instance, read-only, with a
 * command field for viewing planning details. The form is built once in the constructor. Both load
 * methods fetch a work task through the data handler and pass it, or null through Clear, to
 * InitializeWorkOrder. That method binds the work task and forces the form to read-only each time.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    public class PlanningOverviewFormData : EiFormData
    {
        public const string FormName = "EIPlanningOverview";

        #region Properties
        private WorkTask _workTask;

        public WorkTask WorkTask
        {
            get { return _workTask; }
            set
            {
                if (_workTask != value)
                {
                    _workTask = value;
                    OnPropertyChanged(() => WorkTask);
                }
            }
        }

        /// <summary>
        /// Label text of the command field; its type is overridden to CommandField when the form is
        /// built.
        /// </summary>
        public string ViewPlanningDetails { get; } = Resources.ViewPlanningDetails;

        #endregion

        #region Constructors
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IAppPermissions _permissions;
        private readonly IAppNavigationService _appNavigationService;

        public PlanningOverviewFormData(IDataHandler dataHandler, IUiController uiController, IAppPermissions permissions, IAppNavigationService appNavigationService)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _permissions = permissions;
            _appNavigationService = appNavigationService;
            SetupForm();
        }
        #endregion

        #region Overrides
        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<PlanningOverviewFormData>(this, FormName);
            // The string property is shown as a command field instead of a text field.
            builder.OverrideFieldType(builder.Path(x=>x.ViewPlanningDetails), typeof(CommandField));
            // Adds the instance row's fields read-only, but the layout below places only the two
            // allocated dates.
            builder.AddRowReadOnlyFields(x => x.WorkTask.JtExecutionInstance);
            builder.AddField(x => x.ViewPlanningDetails);
            builder.SetLayout(new[] {
                new[] { builder.Path(x => x.WorkTask.JtExecutionInstance.AllocatedStart) },
                new[] { builder.Path(x => x.WorkTask.JtExecutionInstance.AllocatedFinish) }
            });

            return builder.Form;
        }

        public override void Clear()
        {
            InitializeWorkOrder(null);
        }

        public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            // A task load uses the task object query; a null result clears the form instead of
            // keeping the previous work task.
            var eiTask = await _dataHandler.GetTaskObjectAsync(mobileWorkOrderSeq, taskSeq);
            if (eiTask == null)
            {
                Clear();
                return;
            }
            InitializeWorkOrder(eiTask.WorkTask);
        }

        public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
        {
            var eiForm = await _dataHandler.GetExecutionInstanceObjectAsync(mobileWorkOrderSeq);
            // Clears both when nothing is returned and when the result has no work task.
            if (eiForm?.WorkTask == null)
            {
                Clear();
                return;
            }
            _wt = eiForm.WorkTask;
            InitializeWorkOrder(eiForm.WorkTask);
        }
        #endregion

        #region Private
        private WorkTask _wt;
        /// <summary>
        /// Sets the edit state to ReadOnly on every call, including with null, so this form never
        /// becomes editable.
        /// </summary>
        private void InitializeWorkOrder(WorkTask workTask)
        {
            WorkTask = workTask;
            Form.EditState = FieldEditState.ReadOnly;
        }

        #endregion
    }
}
