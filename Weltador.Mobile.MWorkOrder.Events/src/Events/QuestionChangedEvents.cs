/*
 * Signals a question change, carrying a Source string set at construction that any holder can
 * overwrite, since its setter is public.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class QuestionChangedEvent : PubSubEvent<QuestionChangedEventArgs>
    {
    }

    public class QuestionChangedEventArgs : EventArgs
    {
        public String Source { get; set; }

        public QuestionChangedEventArgs(String source)
        {
            Source = source;
        }
    }
}
