using System;
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation params for HistoricalExecutionInstances page
    /// </summary>
    [DataContract]
    public class HistoricalExecutionInstancesNavParam : NavigationParameter<HistoricalExecutionInstancesNavParam>
    {
        /// <summary>
        /// Contract to do the search
        /// </summary>
        [DataMember]
        public string Contract { get; private set; }

        /// <summary>
        /// MchCode to do the search
        /// </summary>
        [DataMember]
        public string MchCode { get; private set; }

        /// <summary>
        /// Only used when navigating from EI screen
        /// </summary>
        [DataMember]
        public EIKey EiKey { get; private set; }

        /// <summary>
        /// Only used when navigating from WO screen
        /// </summary>
        [DataMember]
        public long WoNo { get; private set; }

        /// <summary>
        /// Only used when navigating from WO screen
        /// </summary>
        [DataMember]
        public long TaskSeq { get; private set; }

        /// <summary>
        /// Used to scroll to the selected EI when navigating from EI or WO screen.
        /// </summary>
        [DataMember]
        public long? NavigatedFromExecutionInstanceSeq { get; private set; }

        /// <summary>
        /// Used to scroll to the selected Task when navigating from EI or WO screen.
        /// </summary>
        [DataMember]
        public long? NavigatedFromTaskSeq { get; private set; }

        /// <summary>
        /// Intent from the entry point
        /// </summary>
        [DataMember]
        public Intentions Intent { get; private set; }

        /// <summary>
        /// Constructor for the historical navigation param
        /// </summary>
        public HistoricalExecutionInstancesNavParam()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="HistoricalExecutionInstancesNavParam"/>.
        /// </summary>
        /// <param name="eiKey">Eikey</param>
        /// <returns>HistoricalExecutionInstancesNavParam</returns>
        public static HistoricalExecutionInstancesNavParam Create(EIKey eiKey)
        {
            // Contract, MchCode, WoNo and TaskSeq stay at defaults; the Intent tells the page to
            // read EiKey instead.
            return new HistoricalExecutionInstancesNavParam
                   {
                       EiKey = eiKey,
                       Intent = Intentions.ExecutionInstance
                   };
        }

        /// <summary>
        /// Creates a new instance of <see cref="HistoricalExecutionInstancesNavParam"/>.
        /// </summary>
        /// <param name="contract">Contract</param>
        /// <param name="mchCode">MchCode</param>
        /// <returns>HistoricalExecutionInstancesNavParam</returns>
        public static HistoricalExecutionInstancesNavParam Create(string contract, string mchCode)
        {
            // Intent Object marks the contract and MchCode as the search keys.
            return new HistoricalExecutionInstancesNavParam
                   {
                       Contract = contract,
                       MchCode = mchCode,
                       Intent = Intentions.Object
                   };
        }

        /// <summary>
        /// Creates a new instance of <see cref="HistoricalExecutionInstancesNavParam"/>.
        /// </summary>
        /// <param name="number">WorkOrder Number OR TaskSeq based on intent.</param>
        /// <param name="intent">Intend to decide whether we need Task or WorkOrder to build a new HistoricalExecutionInstancesNavParam.</param>
        /// <param name="executionInstance">Can be null when creating from WorkOrder-HistoricalEi.</param>
        /// <returns>HistoricalExecutionInstancesNavParam</returns>
        public static HistoricalExecutionInstancesNavParam Create(long number, Intentions intent, JtExecutionInstanceRow executionInstance = null)
        {
            // With no execution instance both scroll targets are null, so the page has nothing to
            // scroll to.
            var param = new HistoricalExecutionInstancesNavParam
                        { Intent = intent, NavigatedFromExecutionInstanceSeq = executionInstance?.ExecutionInstanceSeq, NavigatedFromTaskSeq = executionInstance?.TaskSeq };
            // The single number means WoNo or TaskSeq depending on intent; only one of them is
            // ever set.
            switch(intent)
            {
                case Intentions.WorkOrder:
                    param.WoNo = number;
                    break;
                case Intentions.Task:
                    param.TaskSeq = number;
                    break;
                default:
                    // Object and ExecutionInstance have their own overloads and are rejected here,
                    // as is any value outside the enum.
                    throw new Exception("Intent can only be WorkOrder or Task");
            }
            return param;
        }

        /// <summary>
        /// Intentions
        /// </summary>
        public enum Intentions
        {
            /// <summary>
            /// Navgating from Object
            /// </summary>
            Object,

            /// <summary>
            /// From EI
            /// </summary>
            ExecutionInstance,

            /// <summary>
            /// From WorkOrder
            /// </summary>
            WorkOrder,

            /// <summary>
            /// From Task
            /// </summary>
            Task,
            showAssociatedTask,
            SingleAppEi,
            SingleEi = ExecutionInstance,
            MultipleWorkOrder = WorkOrder,
            MultipleTask = Task,
            ConnectedWorkAssignments = WorkOrder,
            TaskConnectedWorkAssignments = Task
        }
    }
}
