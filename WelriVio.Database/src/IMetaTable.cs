using System;
using System.Collections.Generic;

namespace WelriVio.Database
{
   /// <summary>
   /// Builds the select that a view table reads from.
   /// </summary>
   public delegate ISelectSpec ViewSelectSpecProvider( IMetaTable table );

   public interface IMetaTable
   {
      string TableName { get; set; }  // Set is only for table renaming
      string DisplayName { get; }
      // Multiple tables are usually grouped into a transaction, this is the transaction name
      string TransactionGroup { get; }
      MetaTableClass Classification { get; }
      /// <summary>
      /// Tells whether the table is implemented as a table or as a view.
      /// </summary>
      TableImplementation TableImplementation { get; }

      IMetaModel Model { get; }
      Type RowType { get; }

      IEnumerable<IMetaDataMember> DataMembers { get; }
      IEnumerable<IMetaDataMember> PrimaryKey { get; }
      IEnumerable<IMetaIndex> Indexes { get; }

      ISelectSpec CreateViewSelectSpec();
   }
}
