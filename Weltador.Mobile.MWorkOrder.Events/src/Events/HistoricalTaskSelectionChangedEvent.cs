/*
 * Announces a selected historical task, passing its EIKey as the payload.
 */
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class HistoricalTaskSelectionChangedEvent : PubSubEvent<EIKey>
    {
    }
}
