/*
 * An event that is its own payload, carrying only a group name.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class EnableEditingGroupEvent : PubSubEvent<EnableEditingGroupEvent>
    {
        public String Group { get; set; }
    }
}
