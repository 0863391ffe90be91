/*
 * Describes a table source for a FROM or JOIN clause: either a named table or a bracketed
 * sub-select, each with an optional alias. WriteSql follows a template pattern. It first lets the
 * nested subclass write the table body through WriteSqlTable, then appends AliasSeparator and the
 * decorated alias when one is set. The factories return null for incomplete input.
 */
using System;
using System.Text;

namespace WelriVio.Database
{
    public abstract class TableSpec : ITableSpec, IWriteSql
    {
        protected class TableNameSpec : TableSpec, ITableNameSpec
        {
            public TableNameSpec(string tableName, string tableAlias)
                :base(tableAlias)
            {
                TableName = tableName;
            }
            public override ETableSpec Kind
            {
                get
                {
                    return ETableSpec.Name;
                }
            }

            public string TableName
            {
                get;
                private set;
            }

            /// <summary>
            /// With "Orders" and alias "o", the base WriteSql produces DecorateTableName("Orders"),
            /// then AliasSeparator, then DecorateName("o").
            /// </summary>
            protected override void WriteSqlTable(StringBuilder sb, IStatementInfo info, SqlBuilder builder)
            {
                if (sb != null && builder != null)
                {
                    sb.Append(builder.DecorateTableName(TableName));
                }
            }
        }
        protected class TableSelectSpec : TableSpec, ITableSelectSpec
        {
            public TableSelectSpec(ISelectSpec select, string tableAlias)
                :base(tableAlias)
            {
                Select = select;
            }
            public override ETableSpec Kind
            {
                get
                {
                    return ETableSpec.Select;
                }
            }

            public ISelectSpec Select
            {
                get;
                private set;
            }

            /// <summary>
            /// The inner select is always written in Statement mode between OpenBracket and
            /// CloseBracket, whatever mode the outer caller used.
            /// </summary>
            protected override void WriteSqlTable(StringBuilder sb, IStatementInfo info, SqlBuilder builder)
            {
                if (sb != null && builder != null)
                {
                    sb.Append(builder.OpenBracket);
                    Select.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                    sb.Append(builder.CloseBracket);
                }
            }
        }

        /// <summary>
        /// A null or empty table name gives null. The alias is optional and may be null.
        /// </summary>
        public static ITableNameSpec Create(string tableName, string tableAlias)
        {
            if(String.IsNullOrEmpty(tableName))
            {
                return null;
            }
            return new TableNameSpec(tableName, tableAlias);
        }
        public static ITableNameSpec Create(string tableName)
        {
            return Create(tableName, null);
        }
        /// <summary>
        /// A sub-select source is created only with both a select and a non-empty alias. Otherwise
        /// null is returned.
        /// </summary>
        public static ITableSelectSpec Create(ISelectSpec select, string tableAlias)
        {
            if(select == null || string.IsNullOrEmpty(tableAlias))
            {
                return null;
            }
            return new TableSelectSpec(select, tableAlias);
        }
        public abstract ETableSpec Kind
        {
            get;
        }
        public string TableAlias
        {
            get;
            private set;
        }

        protected abstract void WriteSqlTable(StringBuilder sb, IStatementInfo info, SqlBuilder builder);

        #region IWriteSql implementation

        /// <summary>
        /// The mode argument is not passed on to WriteSqlTable. Subclasses check sb and builder
        /// themselves, since the body is written before this method's null check.
        /// </summary>
        public void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            WriteSqlTable(sb, info, builder);
            if (sb != null && builder != null)
            {
                if (!String.IsNullOrEmpty(TableAlias))
                {
                    sb.Append(builder.AliasSeparator);
                    sb.Append(builder.DecorateName(TableAlias));
                }
            }
        }
        #endregion

        protected TableSpec( string tableAlias)
        {
            TableAlias = tableAlias;
        }
    }
}
