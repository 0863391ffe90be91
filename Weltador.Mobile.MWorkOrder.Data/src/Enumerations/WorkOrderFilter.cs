namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The DataContract serializer writes members by name. The numeric values come from the first
    /// three members.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum WorkOrderFilter
    {
        /// <summary>
        /// All takes WorkOrderPriorityFilter.All, which is 0.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        All = (int)WorkOrderPriorityFilter.All,

        /// <summary>
        /// None is kept apart from All, so a switch or dictionary on this enum can tell the two
        /// apart.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        None = (int)PriorityCategory.Low - 1,

        /// <summary>
        /// The values continue from Overdue: Overdue is 1, Today 2, up to PriorityNone 7 and Pool 19.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Overdue = (int)PriorityCategory.Low + 1,

        [System.Runtime.Serialization.EnumMember]
        Today,

        [System.Runtime.Serialization.EnumMember]
        Tomorrow,

        [System.Runtime.Serialization.EnumMember]
        Future,

        [System.Runtime.Serialization.EnumMember]
        PriorityHigh,

        [System.Runtime.Serialization.EnumMember]
        PriorityMedium,

        /// <summary>
        /// PriorityLow is 7 here, and WorkOrderPriorityFilter.Low is also 7, but the other priority
        /// members do not line up. For example, PriorityHigh is 5 while
        /// WorkOrderPriorityFilter.High is also 5, yet PriorityNone is 8 here versus None 8 there
        /// only by coincidence of position.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        PriorityLow,

        [System.Runtime.Serialization.EnumMember]
        PriorityNone,

        /// <summary>
        /// The workflow-state filters start at Assigned, which is 9.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Assigned,

        [System.Runtime.Serialization.EnumMember]
        Accepted,

        [System.Runtime.Serialization.EnumMember]
        OnRoute,

        [System.Runtime.Serialization.EnumMember]
        WaitingAtLocation,

        [System.Runtime.Serialization.EnumMember]
        WorkStarted,

        [System.Runtime.Serialization.EnumMember]
        PendingCompletion,

        [System.Runtime.Serialization.EnumMember]
        Completed,

        [System.Runtime.Serialization.EnumMember]
        InCompleted,

        [System.Runtime.Serialization.EnumMember]
        Reactive,

        [System.Runtime.Serialization.EnumMember]
        PreventiveMaintenance,

        [System.Runtime.Serialization.EnumMember]
        Pool,
        AdministrationActivity,
        BudgetedTime,
        Deviated,
        NavigationOverdue,
        NavigationToday,
        NavigationTomorrow,
        NavigationWeek,
        NotReadyToStart,
        ReadyToStart,
        ServiceOrder,
        Unplanned,
        Week,
        WorkTrainingActivity,
        AllMyWorkOrders = All,

        /// <summary>
        /// The UWP new-work notice opens the list with this: all of the user's work orders, as
        /// the phone's notice does with AllMyWorkOrders.
        /// </summary>
        Validated = All
    }
}
