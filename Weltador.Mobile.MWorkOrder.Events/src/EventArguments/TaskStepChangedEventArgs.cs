/*
 * Describes a task step change in one of two ways: by connected-object type and row key, or by the
 * step row itself, with an optional load direction.
 */
using Weltador.Mobile.MWorkOrder.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.EventArguments
{
	public enum Load { Next, Previous }

	public class TaskStepChangedEventArgs
    {
		public Weltador.Mobile.MWorkOrder.Data.JtConnectedObject? ObjectConnectionLuName { get; set; }
		public String ObjectConnectionRowkey { get; set; }
		public JtTaskStepRow TaskStep { get; set; }
        /// <summary>
        /// Reads Load.Next, the enum's first member, unless the directional constructor set it.
        /// </summary>
        public Load LoadDirection { get; set; }

        public TaskStepChangedEventArgs() { }
        public TaskStepChangedEventArgs(Weltador.Mobile.MWorkOrder.Data.JtConnectedObject? connectedObject, String connectionRowKey)
		{
			this.ObjectConnectionLuName = connectedObject;
			this.ObjectConnectionRowkey = connectionRowKey;
		}

        public TaskStepChangedEventArgs(JtTaskStepRow taskStep)
        {
            this.TaskStep = taskStep;
        }

        /// <summary>
        /// Chains to the single-row constructor, so TaskStep is set before LoadDirection.
        /// </summary>
        public TaskStepChangedEventArgs(JtTaskStepRow taskStep, Load direction):this(taskStep)
        {
            this.LoadDirection = direction;
        }
    }
}
