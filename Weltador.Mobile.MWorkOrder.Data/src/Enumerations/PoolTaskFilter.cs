namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The DataContract serializer writes members by name, but the numeric values matter wherever
    /// they are cast.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum PoolTaskFilter
    {
        /// <summary>
        /// WorkOrderPriorityFilter.All has the implicit value 0, so All is 0.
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
        /// The values continue from Overdue: Overdue is 1, Today 2, and so on up to
        /// PreventiveMaintenance 11.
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

        [System.Runtime.Serialization.EnumMember]
        PriorityLow,

        [System.Runtime.Serialization.EnumMember]
        PriorityNone,

        [System.Runtime.Serialization.EnumMember]
        Reactive,

        [System.Runtime.Serialization.EnumMember]
        PreventiveMaintenance,
        Material,
        ScheduledStartInTheNextMonth,
        ScheduledStartInTheNextTwoWeeks,
        ScheduledStartInTheNextWeek,
        Tool,
        VeryHigh
    }
}
