/*
 * Carries no data; the event being raised is the whole message.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class TechnicalDataAttributeChangedEventArgs : EventArgs
    { }
}
