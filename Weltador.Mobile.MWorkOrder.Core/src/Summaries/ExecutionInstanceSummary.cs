/*
 * Wraps one work task's rows as a summary item, with named layouts for small, large, recent, list
 * and map views. The constructor copies rows from a TaskObject and picks map coordinates from the
 * actual object, then the reported object, then the task. It then blocks until UpdateDisplayLabels
 * has set the task and work order numbers, which may need server key lookups through the data
 * handler. Each static layout method is bound to one or more layout names through SummaryLayout
 * attributes and chooses which properties appear in each row.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.UI.Summaries;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
  [Summary]
  public class ExecutionInstanceSummary : SummaryBase<ExecutionInstanceSummary>
  {
    #region Constants

    public const string SmallLayoutName = "";
    public const string LargeLayoutName = "Large";
    public const string RecentItemLayoutName = "RecentItem";
    public const string ListLayoutName = "List";
    public const string SmallOnMapLayoutName = "SmallOnMapLayout";

    #endregion Constants

    #region Private Members

    /// <summary>
    /// Used only by UpdateDisplayLabels for server key lookups.
    /// </summary>
    private readonly IDataHandler _data;

    private JtTaskRow _jtTask;
    private ActiveWorkOrderRow _activeWorkOrder;
    private MobileWorkOrderRow _mobileWorkOrder;
    private EquipmentObjectRow _actualObject;
    private EquipmentObjectRow _reportedObject;

    #endregion Private Members

    #region Public Properties

    public bool HasTaskSteps { get; set; }

    [SummaryRowItem]
    public JtTaskRow JtTask
    {
      get { return _jtTask; }
      set
      {
        // A change notification fires only when a different row instance is assigned, so changing
        // fields inside the same instance raises nothing. The other row setters follow the same
        // rule.
        if (!ReferenceEquals(_jtTask, value))
        {
          _jtTask = value;
          OnPropertyChanged(() => JtTask);
        }
      }
    }

    [SummaryRowItem]
    public ActiveWorkOrderRow ActiveWorkOrder
    {
      get { return _activeWorkOrder; }
      set
      {
        if (!ReferenceEquals(_activeWorkOrder, value))
        {
          _activeWorkOrder = value;
          OnPropertyChanged(() => ActiveWorkOrder);
        }
      }
    }

    [SummaryRowItem]
    public MobileWorkOrderRow MobileWorkOrder
    {
      get { return _mobileWorkOrder; }
      set
      {
        if (!ReferenceEquals(_mobileWorkOrder, value))
        {
          _mobileWorkOrder = value;
          OnPropertyChanged(() => MobileWorkOrder);
        }
      }
    }




    [SummaryRowItem(GroupNameResourceType = typeof(LocalisedStrings), GroupNameResourceKey = nameof(LocalisedStrings.ActualObject))]
    public EquipmentObjectRow ActualObject
    {
      get { return _actualObject; }
      set
      {
        if (!ReferenceEquals(_actualObject, value))
        {
          _actualObject = value;
          OnPropertyChanged(() => ActualObject);
        }
      }
    }


    [SummaryRowItem(GroupNameResourceType = typeof(LocalisedStrings), GroupNameResourceKey = nameof(LocalisedStrings.ReportedObject))]
    public EquipmentObjectRow ReportedObject
    {
      get { return _reportedObject; }
      set
      {
        if (!ReferenceEquals(_reportedObject, value))
        {
          _reportedObject = value;
          OnPropertyChanged(() => ReportedObject);
        }
      }
    }


    [SummaryRowItem]
    public MaintenancePriorityRow Priority { get; private set; }

    [SummaryRowItem]
    public JtExecutionInstanceRow ExecutionInstanceRow { get; private set; }

    [SummaryRowItem]
    public WorkTypeRow WorkType { get; private set; }

    [SummaryRowItem]
    public JtTaskAddressRow Address { get; private set; }

    /// <summary>
    /// Derived on every read from MobileWorkOrder, with no change notification of its own.
    /// </summary>
    public bool IsOnHold => MobileWorkOrder != null && MobileWorkOrder.OnHold == FndBoolean.True;

    public bool IsAllocated { get; private set; }
    public double Distance { get; set; }
    public string DistanceLabel { get; set; }
    public double? MapLatitude { get; set; }
    public double? MapLongitude { get; set; }

    [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.StateLabel))]
    public string StateLabel { get; private set; }

    [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.TaskNo))]
    public string TaskNoDisplay { get; set; }

    [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.WONo))]
    public string WoNoDisplay { get; private set; }

    public bool IsToPlan { get; private set; }

    #endregion Public Properties

    #region Constructor

    public ExecutionInstanceSummary(TaskObject to, IDataHandler data)
    {
      ExecutionInstanceRow = to.WorkTask.JtExecutionInstance;
      JtTask = to.WorkTask.JtTask;
      Priority = to.WorkTask.Priority;
      ActiveWorkOrder = to.WorkTask.ActiveWorkOrder;
      MobileWorkOrder = to.WorkTask.MobileWorkOrder;
      StateLabel = to.WorkTask.StateLabel;
      IsAllocated = to.WorkTask.IsAssigned;
      IsToPlan = to.WorkTask.IsToPlan;
      Address = to.Address;
      ActualObject = to.ActualObject;
      ReportedObject = to.ReportedObject;
      // This must be assigned before the label update below runs, because that update calls it.
      _data = data;

      // Each coordinate falls back on its own. For example, ActualObject with latitude null and
      // longitude 10, and ReportedObject with latitude 50, gives a map point of 50, 10.
      if (ActualObject != null)
      {
        MapLatitude = ActualObject.Latitude ?? ReportedObject?.Latitude;
        MapLongitude = ActualObject.Longitude ?? ReportedObject?.Longitude;
      }
      else
      {
        MapLatitude = ReportedObject?.Latitude;
        MapLongitude = ReportedObject?.Longitude;
      }

      // The task position is used only when both coordinates are null. If just one is missing, the
      // pair is kept with that one null.
      if (MapLatitude == null && MapLongitude == null)
      {
        MapLatitude = JtTask?.Latitude;
        MapLongitude = JtTask?.Longitude;
      }

      // Runs the async label update on a pool thread and blocks the constructor until it finishes,
      // so both display labels are set when construction returns. An exception from the update
      // surfaces here wrapped in an AggregateException.
      Task.Run(async () =>
      {
        await UpdateDisplayLabels();
      }).Wait();
    }

    /// <summary>
    /// Sets TaskNoDisplay and WoNoDisplay from the task's sequence and work order numbers. JtTask
    /// must not be null, and ActiveWorkOrder must not be null when both numbers are positive. Any
    /// other pair, such as a zero in either number or a positive TaskSeq with a negative WoNo,
    /// leaves both labels unchanged.
    /// </summary>
    public async Task UpdateDisplayLabels()
    {
      if (JtTask.TaskSeq > 0 && JtTask.WoNo > 0)
      {
        TaskNoDisplay = JtTask.TaskSeq.ToString();
        WoNoDisplay = ActiveWorkOrder.WoNoDisplay;
      }

      // A negative TaskSeq takes its labels from server keys only when a key exists for it. For
      // example, TaskSeq -5 with WoNo 12 and a key present gives the key for -5 and a work order
      // label of 12. With WoNo -3 instead, the work order key for -3 is looked up. Without a key,
      // both labels stay as they were.
      if ((JtTask.TaskSeq < 0 && JtTask.WoNo < 0) || (JtTask.TaskSeq < 0 && JtTask.WoNo > 0))
      {
        if (await _data.IsServerKeyPresent(JtTask.TaskSeq))
        {
          TaskNoDisplay = await _data.GetTaskSeqServerKey(JtTask.TaskSeq);

          if (JtTask.WoNo < 0)
          {
            WoNoDisplay = await _data.GetWoNoServerKey(Convert.ToInt64(JtTask?.WoNo));
          }
          else
          {
            WoNoDisplay = JtTask?.WoNo.ToString();
          }
        }
      }
    }

    #endregion Constructor

    #region Layout Definitions

    /// <summary>
    /// Carries two SummaryLayout attributes, one named SmallLayoutName and one with no name set, so
    /// both registrations build these rows.
    /// </summary>
    [SummaryLayout(Name = SmallLayoutName)]
    [SummaryLayout]
    public static void DefaultLayout(ISummaryLayoutBuilder builder)
    {
      //Row 1
      builder.AddRow(Path(x => x.WoNoDisplay),
                     Path(x => x.TaskNoDisplay));
      //Row 2
      builder.AddRow(Path(x => x.StateLabel));
      //Row 3
      builder.AddRow(Path(x => x.JtTask.Description));
      //Row 4
      builder.AddRow(Path(x => x.ExecutionInstanceRow.AllocatedStart));
    }

    /// <summary>
    /// Adds the allocated finish, both equipment object codes and the address to the default rows,
    /// and moves the description below the times.
    /// </summary>
    [SummaryLayout(Name = LargeLayoutName)]
    public static void LargeLayout(ISummaryLayoutBuilder builder)
    {
      //Row 1
      builder.AddRow(Path(x => x.WoNoDisplay),
                     Path(x => x.TaskNoDisplay));
      //Row 2
      builder.AddRow(Path(x => x.StateLabel));
      //Row 3
      builder.AddRow(Path(x => x.ExecutionInstanceRow.AllocatedStart));
      //Row 4
      builder.AddRow(Path(x => x.ExecutionInstanceRow.AllocatedFinish));
      //Row 5
      builder.AddRow(Path(x => x.JtTask.Description));
      builder.SetMaxLines(Path(x => x.JtTask.Description), 0);
      //Row 6
      builder.AddRow(Path(x => x.ActualObject.MchCode));
      //Row 7
      builder.AddRow(Path(x => x.ReportedObject.MchCode));
      //Row 8
      builder.AddRow(Path(x => x.Address.Address1),
                     Path(x => x.Address.ZipCode));
    }

    /// <summary>
    /// One method serves both the recent item and list layouts, with the same rows as
    /// DefaultLayout.
    /// </summary>
    [SummaryLayout(Name = RecentItemLayoutName)]
    [SummaryLayout(Name = ListLayoutName)]
    public static void RecentItemLayout(ISummaryLayoutBuilder builder)
    {
      //Row 1
      builder.AddRow(Path(x => x.WoNoDisplay),
                     Path(x => x.TaskNoDisplay));
      //Row 2
      builder.AddRow(Path(x => x.StateLabel));
      //Row 3
      builder.AddRow(Path(x => x.JtTask.Description));
      //Row 4
      builder.AddRow(Path(x => x.ExecutionInstanceRow.AllocatedStart));
    }

    /// <summary>
    /// Shows DistanceLabel in place of the description. This class never sets DistanceLabel, so the
    /// row shows whatever value was assigned through its public setter.
    /// </summary>
    [SummaryLayout(Name = SmallOnMapLayoutName)]
    public static void SmallOnMapLayout(ISummaryLayoutBuilder builder)
    {
      //Row 1
      builder.AddRow(Path(x => x.WoNoDisplay),
                     Path(x => x.TaskNoDisplay));
      //Row 2
      builder.AddRow(Path(x => x.StateLabel));
      //Row 3
      builder.AddRow(Path(x => x.ExecutionInstanceRow.AllocatedStart));
      //Row 4
      builder.AddRow(Path(x => x.DistanceLabel));
    }

    #endregion Layout Definitions
  }
}
