/*
 * Defines the event published after a data sync and its argument, which holds arrays of new,
 * auto-assigned and removed work tasks and derives change flags from them.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using Prism.Events;
using System;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
	public class DataSyncChangesEvent : PubSubEvent<DataSyncChangesEventArgs>
	{
	}

	public class DataSyncChangesEventArgs : EventArgs
	{
        public Boolean IsFirstReport { get; set; }

        /// <summary>
        /// True when any of the three arrays has items; HasPoolTasks and IsFirstReport play no
        /// part.
        /// </summary>
        public Boolean HasChanges => HasNewWorkTasks || HasRemovedWorkTasks || HasAutoAssignedWorkTasks;

		public Boolean HasNewWorkTasks => this.NewWorkTasks.Any();

        /// <summary>
        /// Checks only new tasks whose execution instance state is Assigned.
        /// </summary>
        public Boolean HasNewAssignedWorkTasks => this.NewWorkTasks.Any(i => i.JtExecutionInstance.Objstate == Data.JtExecutionInstanceStates.Assigned);
        
        public Boolean HasRemovedWorkTasks => RemovedWorkTasks.Any();

        public Boolean HasAutoAssignedWorkTasks => AutoAssignedWorkTasks.Any();

        public Boolean HasPoolTasks { get; set; }

		/// <summary>
		/// The arrays start empty so the Any checks work; set to null, the matching flag throws
		/// when read.
		/// </summary>
		public Data.Models.WorkTask[] NewWorkTasks { get; set; } = new WorkTask[0];

		public Data.Models.WorkTask[] AutoAssignedWorkTasks { get; set; } = new WorkTask[0];

		public Data.Models.WorkTask[] RemovedWorkTasks { get; set; } = new Data.Models.WorkTask[0];

		public DataSyncChangesEventArgs()
		{
		}
	}
}
