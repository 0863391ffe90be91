/*
 * An event that is its own payload, carrying a group name and a screen id.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class DisableEditingGroupEvent : PubSubEvent<DisableEditingGroupEvent>
    {
        public String Group { get; set; }
        public Guid ScreenId { get; set; }
    }
}
