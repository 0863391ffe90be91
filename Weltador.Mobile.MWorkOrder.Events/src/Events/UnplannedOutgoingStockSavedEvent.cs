/*
 * Signals saved unplanned outgoing stock with a plain EventArgs payload.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
	public class UnplannedOutgoingStockSavedEvent : PubSubEvent<EventArgs>
	{
	}
}
