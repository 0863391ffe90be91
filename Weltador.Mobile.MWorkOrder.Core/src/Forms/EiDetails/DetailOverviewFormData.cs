/*
 * Shows an overview of a task or execution instance: description, work type, priority, a computed
 * schedule and the preventive maintenance number. Each load fetches a detail object and fills the
 * item lists of four combo fields from one shared data call. It then sets WorkTask and passes the
 * detail to InitializeWorkOrder, which chooses the task row and PM action row and sets the work
 * order number's visibility. The schedule text comes from the execution instance's allocated
 * times, falling back to the task's planned and earliest or latest dates. Tapping it opens the
 * planning screen for the current work task.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
   public class DetailOverviewFormData : EiFormData
   {
      public const string FormName = "EIDetailsOverview";
      /// <summary>
      /// Id of the preventive maintenance header field added in OnSetupForm.
      /// </summary>
      private const string PmHeaderFieldId = "PmHeader";

      private WorkTask _workTask;
      private PmActionRow _pmActionRow;
      private JtTaskRow _jtTask;

      private readonly IDataHandler _dataHandler;
      private readonly IUiController _uiController;
      private readonly IAppNavigationService _appNavigationService;
      private readonly IAppPermissions _permissions;

      private Field _pmHeader;
      private Field _woNoIdField;

      /// <summary>
      /// Kept after setup so the load methods can fill their ItemsSource; these are the JtTask
      /// fields whose type is overridden to ComboField.
      /// </summary>
      private ComboField _workOrderType;
      private ComboField _priority;
      private ComboField _workOrderDiscovery;
      private ComboField _workOrderSympton;

      /// <summary>
      /// Scheduled reads WorkTask.JtExecutionInstance, so a new WorkTask also raises notifications
      /// for Scheduled and JtTask.
      /// </summary>
      public WorkTask WorkTask
      {
         get { return _workTask; }
         set
         {
            if (_workTask != value)
            {
               _workTask = value;
               OnPropertyChanged(() => WorkTask);
               OnPropertyChanged(() => JtTask);
               OnPropertyChanged(() => Scheduled);
            }
         }
      }

      public PmActionRow PmActionRow
      {
         get { return _pmActionRow; }
         set
         {
            if (_pmActionRow != value)
            {
               _pmActionRow = value;
               OnPropertyChanged(() => PmActionRow);
            }
         }
      }

      public JtTaskRow JtTask
      {
         get { return _jtTask; }
         set
         {
            if (_jtTask != value)
            {
               _jtTask = value;
               OnPropertyChanged(() => JtTask);
               OnPropertyChanged(() => Scheduled);
            }
         }
      }

      /// <summary>
      /// Start and finish each take the first non-null of three sources. With a start and no finish
      /// from any source, only the start is shown. With no start, the result is empty even when a
      /// finish exists. Both use the current culture's short date and time.
      /// </summary>
      public string Scheduled
      {
         get
         {
            if (WorkTask?.JtTask != null && JtTask != null)
            {
               // The separately set JtTask property is assigned after WorkTask during loads, so
               // both are checked before it is read.
               var scheduleStart = WorkTask.JtExecutionInstance.AllocatedStart ?? JtTask.PlannedStart ?? JtTask.EarliestStart;
               var scheduleFinish = WorkTask.JtExecutionInstance.AllocatedFinish ?? JtTask.PlannedFinish ?? JtTask.LatestFinish;
               if (scheduleStart.HasValue && scheduleFinish.HasValue)
               {
                  return String.Format("{0} - {1}", scheduleStart.Value.ToString("g"), scheduleFinish.Value.ToString("g"));
               }
               else if (scheduleStart.HasValue)
               {
                  return scheduleStart.Value.ToString("g");
               }
            }
            return String.Empty;
         }
      }

      /// <summary>
      /// Built in the constructor with the same services, plus the update handler and dialog
      /// service that this class does not keep itself.
      /// </summary>
      public DetailFormData FormData { get; set; }

      public DetailOverviewFormData(IDataHandler dataHandler, IUiController uiController, IAppNavigationService appNavigationService, IAppPermissions permissions,IUpdateHandler updateHandler, IDialogService dialogService)
      {
         _dataHandler = dataHandler;
         _uiController = uiController;
         _appNavigationService = appNavigationService;
         _permissions = permissions;
         FormData = new DetailFormData(dataHandler, updateHandler, uiController, appNavigationService, permissions, dialogService);
         SetupForm();
      }

      protected override Form OnSetupForm()
      {
         var formBuilder = _uiController.CreateFormBuilder<DetailOverviewFormData>(this, FormName);

         // The casts to ComboField and HyperlinkField further down depend on these overrides;
         // without them the casts would throw.
         formBuilder.OverrideFieldType(formBuilder.Path(x => x.JtTask.WorkTypeId), typeof(ComboField));
         formBuilder.OverrideFieldType(formBuilder.Path(x => x.JtTask.PriorityId), typeof(ComboField));
         formBuilder.OverrideFieldType(formBuilder.Path(x => x.JtTask.ErrorDiscoverCode), typeof(ComboField));
         formBuilder.OverrideFieldType(formBuilder.Path(x => x.JtTask.ErrorSymptom), typeof(ComboField));
         formBuilder.OverrideFieldType(formBuilder.Path(x => x.PmActionRow.PmNo), typeof(HyperlinkField));
         formBuilder.OverrideFieldType(formBuilder.Path(x => x.Scheduled), typeof(HyperlinkField));

         var rowReadOnlyFields = formBuilder.AddRowReadOnlyFields<JtTaskRow>(x => x.JtTask);
         formBuilder.AddRowReadOnlyFields<JtExecutionInstanceRow>(x => x.WorkTask.JtExecutionInstance, false);
         // The PM action fields are added under the "PMAction" name.
         formBuilder.AddRowReadOnlyFields<PmActionRow>(x => x.PmActionRow, false, "PMAction");

         var scheduleField = (HyperlinkField)formBuilder.AddField(x => x.Scheduled);
         // Putting the schedule in the group of the first task row field shows it among the task
         // fields.
         scheduleField.Group = rowReadOnlyFields.First().Group;
         scheduleField.SetCommandAction(OpenPlanningScreen);
         scheduleField.Name = Resources.Scheduled;

         _workOrderType = (ComboField)formBuilder.GetField(formBuilder.Path(x => x.JtTask.WorkTypeId));
         _priority = (ComboField)formBuilder.GetField(formBuilder.Path(x => x.JtTask.PriorityId));
         _workOrderDiscovery = (ComboField)formBuilder.GetField(formBuilder.Path(x => x.JtTask.ErrorDiscoverCode));
         _workOrderSympton = (ComboField)formBuilder.GetField(formBuilder.Path(x => x.JtTask.ErrorSymptom));

         _pmHeader = formBuilder.AddHeaderField(PmHeaderFieldId, Resources.PreventiveMaintenance);


         _woNoIdField = formBuilder.GetField(formBuilder.Path(x => x.JtTask.WoNo));
         // Made visible here; UpdateFieldStates hides it again when a loaded task has no positive
         // work order number.
         _woNoIdField.IsVisible = true;
         var woNoLabel = _woNoIdField.Label;

         formBuilder.SetLayout(new[]
         {
            new[] { formBuilder.Path(x => x.JtTask.Description) },
            new[] { formBuilder.Path(x => x.JtTask.WorkTypeId)},
            new[] { formBuilder.Path(x => x.JtTask.PriorityId) },
            new[] { formBuilder.Path(x => x.Scheduled) },
            new[] { formBuilder.Path(x => x.PmActionRow.PmNo) },
         });
         // Called during setup as well as after each load, so the visibility rule holds before any
         // data arrives.
         UpdateFieldStates();
         return formBuilder.Form;
      }

      private async Task PopulateComboItems(ComboField workOrderType, ComboField priority, ComboField workOrderDiscovery, ComboField workOrderSympton)
      {
         // Items are fetched only while all four lists are empty, so after the first load every
         // later load reuses them. If any one list were already set, none would be filled.
         if (workOrderType.ItemsSource == null && workOrderDiscovery.ItemsSource == null && workOrderSympton.ItemsSource == null && priority.ItemsSource == null)
         {
            var eiSelectableData = await _dataHandler.GetWorkTypesPrioritiesDiscoveriesSymptomsDataAsync();
            workOrderType.ItemsSource = eiSelectableData.WorkTypes;
            workOrderDiscovery.ItemsSource = eiSelectableData.Discoveries;
            workOrderSympton.ItemsSource = eiSelectableData.Symptoms;
            priority.ItemsSource = eiSelectableData.Priorities;
         }
      }

      private void UpdateFieldStates()
      {
         if (WorkTask?.JtTask != null)
         {
            // For example, a WoNo of 0 hides the field, while any positive number shows it.
            _woNoIdField.IsVisible = JtTask.WoNo > 0;
         }
      }

      private void OpenPlanningScreen()
      {
         if (WorkTask != null)
         {
            // Navigates only when a work task is loaded, passing its key as the navigation
            // parameter.
            _appNavigationService.NavigateToSeparatePlanning(Weltador.Mobile.MWorkOrder.Data.NavParams.ExecutionInstancesNavParam.FromWorkTaskKey(WorkTask.ToKey()));
         }
      }

      public override void Clear()
      {
         // WorkTask is cleared first, so Scheduled returns an empty string;
         // InitializeWorkOrder(null) then clears JtTask and PmActionRow.
         WorkTask = null;
         InitializeWorkOrder(null);
      }
      public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
      {
         var wod = await _dataHandler.GetTaskDetailItemAsync(mobileWorkOrderSeq, taskSeq);
         // WorkTask is assigned before the combo lists are filled here, but after them in
         // LoadExecutionInstanceAsync.
         WorkTask = wod?.WorkTask;

         await PopulateComboItems(_workOrderType, _priority, _workOrderDiscovery, _workOrderSympton);

         if (wod == null)
         {
            InitializeWorkOrder(null);
         }
         else
         {
            InitializeWorkOrder(wod);
         }
      }

      public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
      {
         var eid = await _dataHandler.GetExecutionInstanceDetailAsync(mobileWorkOrderSeq);

         await PopulateComboItems(_workOrderType, _priority, _workOrderDiscovery, _workOrderSympton);
         
         WorkTask = eid?.WorkTask;

         if (eid == null)
         {
            InitializeWorkOrder(null);
         }
         else
         {
            // The detail's TaskData is replaced with a new one carrying the work task's active
            // work order before initialization.
            eid.TaskData = new TaskData() { ActiveWorkOrder = eid.WorkTask.ActiveWorkOrder };
            InitializeWorkOrder(eid);
         }
      }

      private void InitializeWorkOrder(EiDetail wod)
      {
         // The work task's task row is preferred, and TaskData's row is used only when it is null.
         JtTask = wod?.WorkTask?.JtTask;
         if (JtTask == null)
         {
            JtTask = wod?.TaskData?.JtTask;
         }

         PmActionRow = wod?.PmAction;

         // The edit state is set to Update on every initialization, including a null detail.
         Form.EditState = FieldEditState.Update;

         UpdateFieldStates();
      }
   }
}
