/*
 * Data access for one row type: single-row update, delete, select and exists calls report success
 * as a bool, while insert and upsert return nothing. The All variants take a batch and summarise
 * it as a MultipleResult, with throwOnError passed in. SelectAll and SelectAllUsingSpec take an
 * Action<T> alongside the filter or spec, and Key lists the members that identify a row.
 */
using System;
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IDbRowHandler<T>
   {
      DbCommand Command { get; }
      IEnumerable<IMetaDataMember> Key { get; }
      bool UpdateRow( T row );
      void InsertRow( T row );
      void UpsertRow( T row );
      bool DeleteRow( T row );
      bool SelectRow( T row );
      bool Exists( T row );
      IEnumerable<T> SelectAll( IEnumerable<IWhereElement> where, Action<T> action );
      IEnumerable<T> SelectAllUsingSpec( ISelectSpec spec, Action<T> action );
      IEnumerable<T> SelectAllDeferred( IEnumerable<IWhereElement> where );
      MultipleResult InsertAll( IEnumerable<T> rows, bool throwOnError );
      MultipleResult UpdateAll( IEnumerable<T> rows, bool throwOnError );
      MultipleResult UpsertAll( IEnumerable<T> rows, bool throwOnError );
      MultipleResult DeleteAll( IEnumerable<T> rows, bool throwOnError );
   }
}
