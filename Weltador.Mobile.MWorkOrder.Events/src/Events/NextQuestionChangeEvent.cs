/*
 * Signals a move to the next question, carrying a plain EventArgs.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class NextQuestionChangeEvent : PubSubEvent<EventArgs>
    {
    }
}
