using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation parameter for the ExecutionInstances page
    /// </summary>
    [DataContract]
    public class ExecutionInstancesNavParam : NavigationParameter<ExecutionInstancesNavParam>
    {
        /// <summary>
        /// Param intent type
        /// </summary>
        [DataContract]
        public enum IntentType
        {
            /// <summary>
            /// To create a new list view based.
            /// </summary>
            [EnumMember]
            List,

            /// <summary>
            /// To create a new filter based instance.
            /// </summary>
            [EnumMember]
            Filter,

            /// <summary>
            /// To create a new find by instance
            /// </summary>
            [EnumMember]
            FindBy,

            [EnumMember]
            Details
        }

        /// <summary>
        /// Indicates the intent of current instance. Either List or Filtering.
        /// </summary>
        [DataMember]
        public IntentType Type { get; private set; }

        /// <summary>
        /// Filter type
        /// </summary>
        [DataMember]
        public WorkOrderFilter[] Filters { get; private set; }

        /// <summary>
        /// Priority by Filter 
        /// </summary>
        [DataMember]
        public string Priority { get; private set; }
        
        /// <summary>
        /// Filter by FindBy & key
        /// </summary>
        [DataMember]
        public FindByKey FindByKey { get; private set; }

        /// <summary>
        /// Represents the list of TaskSeq items displayed in the list view.
        /// </summary>
        [DataMember]
        public WorkTaskKey[] WorkTaskKeys { get; private set; }

        /// <summary>
        /// Represents the Finding By (TaskSeq or WoNo) task
        /// </summary>
        [DataMember]
        public WorkTaskKey SelectedWorkTaskKey { get; private set; }

        /// <summary>
        /// Default constructor for ExecutionInstancesNavParam.
        /// </summary>
        public ExecutionInstancesNavParam()
        {
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to search.
        /// </summary>
        /// <param name="workTaskKeys">List of taskSeqs in the desired order.</param>
        /// <param name="selectedWorkTaskKey">The selected EI.</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromList(IEnumerable<WorkTaskKey> workTaskKeys,
                                                          WorkTaskKey selectedWorkTaskKey = null)
        {
            // ToArray takes a snapshot, so later changes to the source do not change the list
            // order the page gets; a null sequence throws here.
            return new ExecutionInstancesNavParam
                   {
                       Type = IntentType.List,
                       WorkTaskKeys = workTaskKeys.ToArray(),
                       SelectedWorkTaskKey = selectedWorkTaskKey
                   };
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to search.
        /// </summary>
        /// <param name="selectedWorkTaskKey">The selected EI.</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromList(WorkTaskKey selectedWorkTaskKey = null)
        {
            // WorkTaskKeys stays null, so a List intent does not guarantee a key list.
            return new ExecutionInstancesNavParam
                   {
                       Type = IntentType.List,
                       SelectedWorkTaskKey = selectedWorkTaskKey
                   };
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to apply filter.
        /// </summary>
        /// <param name="filter">Filter type to be filtered.</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromFilter(WorkOrderFilter filter)
        {
            // A single filter is wrapped in an array so filter reading matches
            // FromFiltersWithPriority; Priority stays null.
            return new ExecutionInstancesNavParam { Type = IntentType.Filter, Filters = new[] { filter } };
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to apply filter.
        /// </summary>
        /// <param name="priority">Priority type to be filtered.</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromPriority(string priority)
        {
            // Same Filter intent as filter-based creation but with Filters null, so readers must
            // allow either field to be missing.
            return new ExecutionInstancesNavParam { Type = IntentType.Filter, Priority = priority };
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to apply filter and priority.
        /// </summary>
        /// <param name="filters">Filter type to be filtered.</param>
        /// <param name="priority">Priority type to be filtered.</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromFiltersWithPriority(WorkOrderFilter[] filters, string priority)
        {
            // The filters array is kept as passed, not copied, and may be null.
            return new ExecutionInstancesNavParam { Type = IntentType.Filter, Filters = filters, Priority = priority };
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to search.
        /// </summary>
        /// <param name="findBy">Find by params</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromFindBy(FindByKey findBy)
        {
            // Only FindByKey is set; the FindBy intent tells the page to search rather than list.
            return new ExecutionInstancesNavParam { Type = IntentType.FindBy, FindByKey = findBy };
        }

        /// <summary>
        /// Creates a <see cref="ExecutionInstancesNavParam"/> to enable the ability to search from mobile wo page.
        /// </summary>
        /// <param name="key">WorkTaskKey</param>
        /// <returns>An instance of ExecutionInstancesNavParam.</returns>
        public static ExecutionInstancesNavParam FromWorkTaskKey(WorkTaskKey key)
        {
            // Uses the List intent with only the selected key, giving the same result as FromList
            // with a key.
            return new ExecutionInstancesNavParam { Type = IntentType.List, SelectedWorkTaskKey = key };
        }
    }
}
