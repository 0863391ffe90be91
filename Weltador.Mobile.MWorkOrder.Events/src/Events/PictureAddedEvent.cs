/*
 * Signals that a picture was added, with a plain EventArgs payload.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
	public class PictureAddedEvent : PubSubEvent<EventArgs>
	{
	}
}
