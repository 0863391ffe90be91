namespace Weltador.Mobile.MWorkOrder.Data.Models
{
  /// <summary>
  /// Profile names must all be unique.
  ///
  /// Also there is a special sub-profile - "SizeState". This provides a name for the Size of a list view.
  /// For Listview layout examples see WorkOrderListViewMain and WorkOrderListContainer - these are persisted as
  /// views into PageStates using the profile name "Views/WorkOrderList".
  ///
  /// On startup we persist the state of the listviews - sizes and sort orders for all lists. 
  /// </summary>
  public static class LocalProfileNames
  {
    /// <summary>
    /// Kind of dumb giving this a long path name but I was working on a hierarchy of profiles to save view widths/sorts override to mask the parent profile
    /// </summary>
    public const string WorkOrderListGroupName = "Views/WorkOrderList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string TaskListGroupName = "Views/TaskList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string MeasurementsListGroupName = "Views/MeasurementsList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string ObjectsListGroupName = "Views/ObjectsList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string SurveysListGroupName = "Views/SurveysList";

    /// <summary>
    /// Profile Name for Deliveries
    /// Make sure these are unique
    /// </summary>
    public const string POReceiotsListGroupName = "Views/POReceiptsList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string StockListGroupName = "Views/StockList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string PoolTaskListGroupName = "Views/PoolList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string InventoryListGroupName = "Views/InventoryList";

    /// <summary>
    /// Make sure these are unique
    /// </summary>
    public const string HomeGroupName = "Views/Home";

    ///
    /// Sub Profiles
    ///
    public const string ViewSort = "Sort";
    /// <summary>
    /// Sub-profile names are joined to a group name, so they only need to be unique inside a group,
    /// while group names must be unique across the app.
    /// </summary>
    public const string ViewSortDescending = "SortDescending";
    /// <summary>
    /// This is the special SizeState sub-profile; its stored value is "State" and differs from the
    /// constant's name, so stored settings use "State".
    /// </summary>
    public const string SizeState = "State";
    /// <summary>
    /// Saved GroupingType for the work order list; changing this string leaves previously saved
    /// choices unreadable.
    /// </summary>
    public const string WorkOrderGroupingTypeSettingName = "WorkOrderGroupingType";

    /// <summary>
    /// Settings for saving/getting recent IDs
    /// </summary>
    public const string RecentDataGroupName = "RecentData";

    /// <summary>
    /// Setting for saving/getting Recent WorkOrder IDs
    /// </summary>
    public const string RecentWorkOrdersSettingName = "RecentWorkOrders";

  }

}
