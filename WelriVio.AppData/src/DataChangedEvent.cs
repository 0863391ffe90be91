using System;
using WelriVio.Data;
using WelriVio.Database;
using Prism.Events;

namespace WelriVio.AppData
{
    public class DataChangedEvent : PubSubEvent<DataChangedEventArgs>
    {
    }

    /// <summary>
    /// Event payload that carries the changed rows, grouped into a change set, together with the
    /// cause of the change.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// List of objects that the event relates to.
        /// </summary>
        public DataChangeSet ChangeSet { get; private set; }

        /// <summary>
        /// What the event is caused by, e.g. the user or the application.
        /// </summary>
        public string Cause { get; private set; }

        public DataChangedEventArgs(DataChangeSet changeSet, string cause)
        {
            if (changeSet == null)
                throw new ArgumentNullException(nameof(changeSet));

            ChangeSet = changeSet;
            Cause = cause;
        }

        /// <summary>
        /// Builds the change set right away from the rows' current state, so it captures them at
        /// the time of the call.
        /// </summary>
        public static DataChangedEventArgs FromRows(IMetaModel metaModel, System.Collections.Generic.IEnumerable<RowBase> rows, string cause)
        {
            DataChangeSet changeSet = new DataChangeSet();
            changeSet.AddRows(metaModel, rows);

            return new DataChangedEventArgs(changeSet, cause);
        }
    }
}
