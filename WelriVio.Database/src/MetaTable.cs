/*
 * Describes one mapped table: its names, classification, row type, columns, indexes and an
 * optional delegate that builds a view select spec. Create returns null instead of throwing when
 * the name is empty, the row type is missing or no column is non-null. The primary key is not
 * stored but is recomputed from the columns each time it is read.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace WelriVio.Database
{
    public class MetaTable : IMetaTable
    {
        /// <summary>
        /// Optional; when null, CreateViewSelectSpec returns null.
        /// </summary>
        private readonly ViewSelectSpecProvider _viewSelectSpecProvider;

        public static IMetaTable Create(string tableName, string displayName, MetaTableClass classification,
            TableImplementation tableImplementation,
            IMetaModel model, Type rowType, IEnumerable<IMetaDataMember> dataMembers, IEnumerable<IMetaIndex> indexes,
            string transactionGroup, ViewSelectSpecProvider viewSelectSpecProvider)
        {
            // Indexes, model, display name and transaction group are not checked and may be null.
            if (string.IsNullOrEmpty(tableName) ||
                rowType == null ||
                dataMembers == null ||
                !dataMembers.Any(x => x != null))
            {
                return null;
            }

            // Only the non-null entries of dataMembers are stored.
            return new MetaTable(tableName, displayName, classification, tableImplementation, model,
                rowType, dataMembers.Where(x => x != null).ToArray(), indexes, transactionGroup, viewSelectSpecProvider);
        }

        #region Properties associated with IMetaTable

        /// <summary>
        ///   Implements <see cref="IMetaTable.TableName" />.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.DisplayName" />.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.TransactionGroup" />.
        /// </summary>
        public string TransactionGroup { get; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.Classification" />.
        /// </summary>
        public MetaTableClass Classification { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.TableImplementation" />.
        /// </summary>
        public TableImplementation TableImplementation { get; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.Model" />.
        /// </summary>
        public IMetaModel Model { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.RowType" />.
        /// </summary>
        public Type RowType { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaTable.DataMembers" />.
        /// </summary>
        public IEnumerable<IMetaDataMember> DataMembers { get; private set; }

        /// <summary>
        /// Implements <see cref="IMetaTable.PrimaryKey" />.
        /// </summary>
        public IEnumerable<IMetaDataMember> PrimaryKey
        {
            // Filtered again on every enumeration, in DataMembers order; a column counts when its
            // PrimaryKey flag is set, which for MetaDataMember includes auto-increment columns. An
            // empty result means no key column.
            get { return DataMembers.Where(x => x != null && x.PrimaryKey); }
        }

        /// <summary>
        ///   Implements <see cref="IMetaTable.Indexes" />.
        /// </summary>
        public IEnumerable<IMetaIndex> Indexes { get; private set; }

        #endregion

        /// <summary>
        /// Passes this table to the provider and returns the provider's result.
        /// </summary>
        public ISelectSpec CreateViewSelectSpec() => _viewSelectSpecProvider?.Invoke(this);

        protected MetaTable(string tableName, string displayName, MetaTableClass classification,
            TableImplementation tableImplementation, IMetaModel model, Type rowType,
            IEnumerable<IMetaDataMember> dataMembers, IEnumerable<IMetaIndex> indexes,
            string transactionGroup, ViewSelectSpecProvider viewSelectSpecProvider)
        {
            // TableName is the only property with a public setter, so it can change after
            // construction, and ToString shows the current name.
            TableName = tableName;
            DisplayName = displayName;
            Classification = classification;
            TableImplementation = tableImplementation;
            Model = model;
            RowType = rowType;
            DataMembers = dataMembers;
            Indexes = indexes;
            TransactionGroup = transactionGroup;
            _viewSelectSpecProvider = viewSelectSpecProvider;
        }

        /// <summary>
        /// Example: a table named Orders prints as "Table: Orders".
        /// </summary>
        public override string ToString()
        {
            return "Table: " + TableName;
        }
    }
}
