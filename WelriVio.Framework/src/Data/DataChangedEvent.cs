/*
 * Defines a Prism pub-sub event whose payload is a set of changed rows plus a free-text cause. A
 * factory builds that change set from rows using a meta model.
 */
using System;

using WelriVio.Database;
using WelriVio.Data;
using Prism.Events;

namespace WelriVio.Framework.Data
{
    public class DataChangedEvent : PubSubEvent<DataChangedEventArgs>
    {
    }

    public class DataChangedEventArgs : EventArgs
    {
        public DataChangeSet ChangeSet { get; private set; }
        public string Cause { get; private set; }

        public DataChangedEventArgs(DataChangeSet changeSet, string cause)
        {
            // A change set is required, but cause may be null.
            if (changeSet == null)
            {
                throw new ArgumentNullException("changeSet");
            }

            ChangeSet = changeSet;
            Cause = cause;
        }

        /// <summary>
        /// Builds a new DataChangeSet, lets it add the rows as described by metaModel, and wraps it
        /// together with the cause.
        /// </summary>
        public static DataChangedEventArgs FromRows(IMetaModel metaModel, System.Collections.Generic.IEnumerable<RowBase> rows, string cause)
        {
            var changeSet = new DataChangeSet();
            changeSet.AddRows(metaModel, rows);
            return new DataChangedEventArgs(changeSet, cause);
        }
    }
}
