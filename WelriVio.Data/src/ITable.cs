/*
 * Queryable table views in untyped and typed form, each exposing the table's metadata. Rows can be
 * attached, detached, or queued for insert or delete on submit, and each of these has an overload
 * taking a projection name. Original values and per-member modifications can be read back for a
 * row. Only the untyped form exposes its DataContext.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WelriVio.Database;

namespace WelriVio.Data
{
   public interface ITable : IQueryable, IEnumerable
   {
      DataContext  Context { get; }
      IMetaTable Entity  { get; }

      void Attach(object row);
      void Attach(string projectionName, object row);
      void Detach(object row);
      void DeleteOnSubmit(object row);
      void DeleteOnSubmit(string projectionName, object row);
      void InsertOnSubmit(object row);
      void InsertOnSubmit(string projectionName, object row);
      object GetOriginalRow(object row);
      IEnumerable<ModifiedMemberInfo> GetRowModifications(object row);
   }

   public interface ITable<T> : IQueryable<T>, IEnumerable<T>, IEnumerable, IQueryable
   {
      IMetaTable Entity  { get; }
         
      void Attach(T row);
      void Attach(string projectionName, T row);
      void Detach(T row);
      void DeleteOnSubmit(T row);
      void DeleteOnSubmit(string projectionName, T row);
      void InsertOnSubmit(T row);
      void InsertOnSubmit(string projectionName, T row);
      T GetOriginalRow(T row);
      IEnumerable<ModifiedMemberInfo> GetRowModifications(T row);
   }
}
