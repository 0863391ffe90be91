/*
 * Shows a read-only overview of a task's reported and actual equipment objects, with commands that
 * open each object's detail page. Whether the Objects app feature is allowed is read once at
 * construction, and that choice sets the layout. With the feature, the form shows object codes,
 * names and detail commands; without it, only the actual object id and site from the task row.
 * Both load methods fetch a TaskObject and pass it to InitializeData, which sets the task and
 * object rows, resets validation and change state, forces the form read-only, and shows each
 * detail command only when its object has a KeyRef.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
	public class ObjectOverviewFormData : EiFormData
	{
		public const string FormName = "EIObjectOverview";
		private const string ActualObjectHeaderFieldId = "ActualObjectHeader";
		private const string ReportedObjectHeaderFieldId = "ReportedObjectHeader";

		//Properties
		private JtTaskRow _jtTask = null;
		public JtTaskRow JtTask
		{
			get
			{
				return _jtTask;
			}
			set
			{
				if (_jtTask != value)
				{
					_jtTask = value;
					OnPropertyChanged(() => JtTask);
				}
			}
		}

		private EquipmentObjectRow _reportedObject = null;
		public EquipmentObjectRow ReportedObject
		{
			get
			{
				return _reportedObject;
			}
			set
			{
				if (_reportedObject != value)
				{
					_reportedObject = value;
					// The summary is rebuilt along with the row, and both notifications are raised
					// so bound summary views refresh; a null row clears the summary.
					_reportedObjSummary = value == null ? null : new ObjectSummary(_reportedObject);
					OnPropertyChanged(() => ReportedObject);
					OnPropertyChanged(() => ReportedObjSummary);
				}
			}
		}

		/// <summary>
		/// Derived from ReportedObject only; it has no setter and changes only through that
		/// property.
		/// </summary>
		private ObjectSummary _reportedObjSummary = null;
		public ObjectSummary ReportedObjSummary
		{
			get
			{
				return _reportedObjSummary;
			}
		}

		private EquipmentObjectRow _actualObject = null;
		public EquipmentObjectRow ActualObject
		{
			get
			{
				return _actualObject;
			}
			set
			{
				if (_actualObject != value)
				{
					_actualObject = value;
					_actualObjSummary = value == null ? null : new ObjectSummary(_actualObject);
					OnPropertyChanged(() => ActualObject);
					OnPropertyChanged(() => ActualObjSummary);
				}
			}
		}
		private ObjectSummary _actualObjSummary = null;
		public ObjectSummary ActualObjSummary
		{
			get
			{
				return _actualObjSummary;
			}
		}

		private string _errCauseDescription = null;
		public string ErrCauseDescription
		{
			get
			{
				return _errCauseDescription;
			}
			set
			{
				if (value != _errCauseDescription)
				{
					_errCauseDescription = value;
					OnPropertyChanged(() => ErrCauseDescription);
				}
			}
		}

		/// <summary>
		/// Both command captions come from the same resource string; these properties act as the
		/// bound values of the command fields.
		/// </summary>
		public string ViewActualObjDetails { get; } = Resources.ViewObjectDetails;

		public string ViewReportedObjDetails { get; } = Resources.ViewObjectDetails;

		private bool _canChangeObject = false;
		public bool CanChangeObject
		{
			get
			{
				return _canChangeObject;
			}
			set
			{
				if (_canChangeObject != value)
				{
					_canChangeObject = value;
					OnPropertyChanged(() => CanChangeObject);
				}
			}
		}

		//Fields
		private readonly IDataHandler _dataHandler;
		private readonly IUiController _uiController;
		private readonly IAppNavigationService _appNavigationService;
		private readonly IAppPermissions _permissions;
		private CommandField _cmdActualObjDetails;
		private CommandField _cmdReportedObjDetails;
		private Field _reportedCode;
		private Field _reportedName;
		private Field _actualCode;
		private Field _actualName;
		private WorkTask _wt;
		/// <summary>
		/// Fixed for the lifetime of the instance; a later change in permissions does not rebuild
		/// the layout.
		/// </summary>
		private readonly bool _hasObjectInfo;

		/// <summary>
		/// Overwritten by each details command just before it is checked.
		/// </summary>
		private bool _hasAccessToContract;

		public ObjectOverviewFormData(IDataHandler dataHandler, IUiController uiController, IAppNavigationService appNavigationService, IAppPermissions permissions)
		{
			_dataHandler = dataHandler;
			_uiController = uiController;
			_permissions = permissions;
			_appNavigationService = appNavigationService;

			// Set before SetupForm runs, because the form setup branches on it.
			_hasObjectInfo = _permissions.CanUseAppFeature(AppFeatureType.Objects);

			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder<ObjectOverviewFormData>(this, FormName);
			// Type overrides are registered before AddRowFields, so these fields are created as
			// combo fields.
			builder.OverrideFieldType(builder.Path(x => x.JtTask.ErrorSymptom), typeof(ComboField));
			builder.OverrideFieldType(builder.Path(x => x.JtTask.ErrorType), typeof(ComboField));

			builder.AddRowFields(x => x.JtTask);
			builder.AddRowReadOnlyFields(x => x.ReportedObject, false);
			builder.AddRowReadOnlyFields(x => x.ActualObject, false);

			Field headerActual = builder.AddHeaderField(ActualObjectHeaderFieldId, Resources.ActualObject);
			Field headerReported = builder.AddHeaderField(ReportedObjectHeaderFieldId, Resources.ReportedObject);

			if (_hasObjectInfo)
			{
				_actualCode = builder.GetField(builder.Path(x => x.ActualObject.MchCode));
				_actualName = builder.GetField(builder.Path(x => x.ActualObject.MchName));
				_reportedCode = builder.GetField(builder.Path(x => x.ReportedObject.MchCode));
				_reportedName = builder.GetField(builder.Path(x => x.ReportedObject.MchName));

				builder.OverrideFieldType(builder.Path(x => x.ViewActualObjDetails), typeof(CommandField));
				_cmdActualObjDetails = (CommandField)builder.AddField(x => x.ViewActualObjDetails);
				_cmdActualObjDetails.Name = Resources.ViewObjectDetails;
				_cmdActualObjDetails.Command = Command.FromAsyncMethod(OnViewActualObjDetailsCommandAsync);

				builder.OverrideFieldType(builder.Path(x => x.ViewReportedObjDetails), typeof(CommandField));
				_cmdReportedObjDetails = (CommandField)builder.AddField(x => x.ViewReportedObjDetails);
				_cmdReportedObjDetails.Name = Resources.ViewObjectDetails;
				_cmdReportedObjDetails.Command = Command.FromAsyncMethod(OnViewReportedObjDetailsCommandAsync);
				// When this runs from the constructor, both objects are still null, so the
				// commands start hidden; InitializeData updates their visibility after each load.
				_cmdActualObjDetails.IsVisible = ActualObject != null && _permissions.CanUseAppFeature(AppFeatureType.Objects);
				_cmdReportedObjDetails.IsVisible = ReportedObject != null && _permissions.CanUseAppFeature(AppFeatureType.Objects);

				// The reported object comes first, then the actual object, and the reported
				// summary is placed last.
				builder.SetLayout(new[] {
					new[] { headerReported.Id },
					new[] { _reportedCode.Id, _reportedName.Id },
					new[] { _cmdReportedObjDetails.Id },
					new[] { headerActual.Id },
					new[] { _actualCode.Id, _actualName.Id },
					new[] { _cmdActualObjDetails.Id },
					new[] { builder.Path(x => x.ReportedObjSummary) }
				});
			}
			else
			{
				// Without the feature, the command fields stay null, and InitializeData checks for
				// that before touching them.
				_actualCode = builder.GetField(builder.Path(x => x.JtTask.ActualObjectId));
				builder.SetLayout(new[] {
					new[] { headerActual.Id },
					new[] { _actualCode.Id },
					new[] { builder.Path(x => x.JtTask.ActualObjectSite) }
				});
			}
			return builder.Form;
		}

		private async Task OnViewActualObjDetailsCommandAsync()
		{
			// Needs JtTask to be set; access is checked against the task's actual object site, and
			// navigation happens only when the object, the feature and the site access all allow
			// it; otherwise the command does nothing.
			_hasAccessToContract = await _dataHandler.UserHasAccessToObjectSiteAsync(JtTask.ActualObjectSite);
			if (ActualObject != null && _permissions.CanUseAppFeature(AppFeatureType.Objects) && _hasAccessToContract)
			{
				_appNavigationService.NavigateToObjectDetail(ObjectNavParam.FromObject(ActualObject.Contract, ActualObject.MchCode));
			}
		}

		private async Task OnViewReportedObjDetailsCommandAsync()
		{
			// Same rule as the actual object command, but using the reported object site.
			_hasAccessToContract = await _dataHandler.UserHasAccessToObjectSiteAsync(JtTask.ReportedObjectSite);
			if (ReportedObject != null && _permissions.CanUseAppFeature(AppFeatureType.Objects) && _hasAccessToContract)
			{
				_appNavigationService.NavigateToObjectDetail(ObjectNavParam.FromObject(ReportedObject.Contract, ReportedObject.MchCode));
			}
		}

		public override void Clear()
		{
			InitializeData();
		}

		public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
		{
			// The task-level path has no work task, so any work task from an earlier execution
			// instance load is cleared.
			_wt = null;
			InitializeData(await _dataHandler.GetTaskObjectAsync(mobileWorkOrderSeq, taskSeq));
		}

		public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
		{
			TaskObject taskObject = await _dataHandler.GetExecutionInstanceObjectAsync(mobileWorkOrderSeq);
			// A null result gives a null work task, and InitializeData then clears every row.
			_wt = taskObject?.WorkTask;
			InitializeData(taskObject);
		}

		private void InitializeData(TaskObject taskObject = null)
		{
			// Task data takes priority over the work task's row; for example, a TaskObject with
			// TaskData uses TaskData.JtTask even when WorkTask also has a task row.
			JtTask = (taskObject?.TaskData != null) ? taskObject?.TaskData.JtTask : taskObject?.WorkTask?.JtTask;
			ActualObject = taskObject?.ActualObject;
			ReportedObject = taskObject?.ReportedObject;

			Form.ClearValidation();
			HasChanges = false;
			// The form is set read-only on every load path.
			Form.EditState = FieldEditState.ReadOnly;

			if (_cmdActualObjDetails != null)
			{
				// Visibility needs a KeyRef on the object, not just the object itself, plus the
				// Objects feature; a row without a KeyRef hides the command.
				_cmdActualObjDetails.IsVisible = ActualObject?.KeyRef != null && _hasObjectInfo;
			}

			if (_cmdReportedObjDetails != null)
			{
				_cmdReportedObjDetails.IsVisible = ReportedObject?.KeyRef != null && _hasObjectInfo;
			}
		}
	}
}
