/*
 * Shows a work task's report-in data read-only, together with a command field for viewing
 * report-in details. It also shows the description of the task's error class. Both load methods
 * fetch the work task and then the error classes and performed actions. They hand the work task to
 * InitializeData, which finds the label of the error class whose value equals the task's
 * ErrorClass. The form is then forced to read-only. Only the class description field is placed in
 * the layout.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using System.Linq;
using SelectableItem = WelriVio.UI.Observables.SelectableItem<string>;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    public class ReportInOverviewFormData : EiFormData
    {
        public const string FormName = "EIReportInOverview";
        #region Properties
        /// <summary>
        /// Fetched again on each successful load; Clear leaves the previous list, and a null list
        /// yields no description.
        /// </summary>
        private EiSelectableData _selectableData;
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
        /// Label of the matching error class, or null when there is no task, no list or no match.
        /// </summary>
        private string _classDescription;

        public string ClassDescription
        {
            get { return _classDescription; }
            set
            {
                if (_classDescription != value)
                {
                    _classDescription = value;
                    OnPropertyChanged(() => ClassDescription);
                }
            }
        }

        /// <summary>
        /// Label text of the command field; its type is overridden to CommandField when the form is
        /// built.
        /// </summary>
        public string ViewReportInDetails { get; } = Resources.ViewReportInDetails;
        
        #endregion

        #region Constructors
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IAppPermissions _permissions;
        private readonly IAppNavigationService _appNavigationService;
        public ReportInOverviewFormData(IDataHandler dataHandler, IUiController uiController, IAppPermissions permissions, IAppNavigationService appNavigationService)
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
            var builder = _uiController.CreateFormBuilder<ReportInOverviewFormData>(this, FormName);
            builder.OverrideFieldType(builder.Path(x=>x.ViewReportInDetails), typeof(CommandField));
            // Adds the task row's fields read-only, though only the class description appears in
            // the layout below.
            builder.AddRowReadOnlyFields(x => x.WorkTask.JtTask);
            builder.AddField(x => x.ViewReportInDetails);

            var classDescField = builder.AddField(x => x.ClassDescription);
            // The field shows the localised class caption rather than a name taken from the
            // property.
            classDescField.Name = Resources.Class;
            
            builder.SetLayout(new[] {
                new[] { classDescField.Id }});

            return builder.Form;
        }

        public override void Clear()
        {
            InitializeData(null);
        }

        public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            var eiTask = await _dataHandler.GetTaskObjectAsync(mobileWorkOrderSeq, taskSeq);
            if (eiTask == null)
            {
                Clear();
                return;
            }
            // Fetched after the task so that InitializeData has the error class list for its
            // lookup.
            _selectableData = await _dataHandler.GetErrorClassesAndPerformedActionsDataAsync();
            InitializeData(eiTask.WorkTask);
        }

        public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
        {
            var eiForm = await _dataHandler.GetExecutionInstanceObjectAsync(mobileWorkOrderSeq);
            if (eiForm?.WorkTask == null)
            {
                Clear();
                return;
            }
            _wt = eiForm.WorkTask;
            // Same order as the task load: work task first, then the list used to look up the
            // class label.
            _selectableData = await _dataHandler.GetErrorClassesAndPerformedActionsDataAsync();
            InitializeData(eiForm.WorkTask);
        }
        #endregion

        #region Private
        private Weltador.Mobile.MWorkOrder.Data.Models.WorkTask _wt;

        private void InitializeData(WorkTask workTask)
        {

            WorkTask = workTask;

            // Takes the first error class whose Value equals the task's ErrorClass. For example,
            // an ErrorClass equal to an item's Value gives that item's Label, and a task with no
            // match gives null.
            var idClass = _selectableData?.ErrorClasses?.Where(x => x.Value == WorkTask?.JtTask?.ErrorClass).FirstOrDefault();
            ClassDescription = idClass?.Label;

            // Set on every call, including Clear, so this overview is never editable.
            Form.EditState = FieldEditState.ReadOnly;
        }
        #endregion
    }
}
