/*
 * Publishes a saved measurement row to subscribers; the row is set once at construction and cannot
 * be replaced afterwards.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
	public class MeasurementSavedEvent : PubSubEvent<MeasurementSavedEventArgs>
	{

	}

	public class MeasurementSavedEventArgs : EventArgs {

		public MobileObjectMeasurementRow Measurement { get; private set; }

		public MeasurementSavedEventArgs(MobileObjectMeasurementRow row)
		{
			this.Measurement = row;
		}
	}
}
