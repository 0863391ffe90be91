/*
 * Shortcut overloads that call IDbRowHandler<T> with the omitted arguments filled in, plus
 * per-object insert, select, update and delete on a DbRowHandlerCache. The generic shortcuts pass
 * null or false for the arguments they leave out and return the handler's result unchanged. The
 * cache methods look up the table for the row's runtime type through cache.Model, get that table's
 * handler from the cache, and hand the row to it. Every method first checks its this-argument for
 * null, and the cache methods also check the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
	// Extensions on IDbRowHandler and DbRowHandlerCache
	public static class DbRowHandlerExtensions
	{
		/// <summary>
		/// Same as calling handler.SelectAll(where, null); where itself is not checked, so a null
		/// filter reaches the handler as is.
		/// </summary>
		public static IEnumerable<T> SelectAll<T>(this IDbRowHandler<T> handler, IEnumerable<IWhereElement> where)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.SelectAll(where, null);
		}

		/// <summary>
		/// Passes null for both the filter and the second argument.
		/// </summary>
		public static IEnumerable<T> SelectAll<T>(this IDbRowHandler<T> handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.SelectAll(null, null);
		}

		public static IEnumerable<T> SelectAllDeferred<T>(this IDbRowHandler<T> handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.SelectAllDeferred(null);
		}

		public static void InsertRow(this DbRowHandlerCache cache, object row)
		{
			if (cache == null)
			{
				throw new ArgumentNullException("cache");
			}

			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			// row.GetType() is the runtime type, so a row held through a base-type reference still
			// resolves to the table for its actual class.
			DbRowHandler handler = cache.GetHandler(cache.Model.GetTable(row.GetType()));
			handler.Insert(row);
		}

		public static void SelectRow(this DbRowHandlerCache cache, object row)
		{
			if (cache == null)
			{
				throw new ArgumentNullException("cache");
			}

			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			// A cache with ReadOnlyRow set rejects SelectRow with InvalidOperationException before
			// any table or handler lookup; insert, update and delete have no such check.
			if (cache.ReadOnlyRow)
			{
				throw new InvalidOperationException("cannot select with read-only row");
			}

			DbRowHandler handler = cache.GetHandler(cache.Model.GetTable(row.GetType()));
			handler.Select(row);
		}

		public static void UpdateRow(this DbRowHandlerCache cache, object row)
		{
			if (cache == null)
			{
				throw new ArgumentNullException("cache");
			}

			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			DbRowHandler handler = cache.GetHandler(cache.Model.GetTable(row.GetType()));
			handler.Update(row);
		}

		/// <summary>
		///   Delete the table row that corresponds to the object
		/// </summary>
		/// <param name="cache"> Row handler cache instance </param>
		/// <param name="row"> Object whose corresponding entry in the database table should be deleted.
		/// </param>
		public static void DeleteRow(this DbRowHandlerCache cache, object row)
		{
			if (cache == null)
			{
				throw new ArgumentNullException("cache");
			}

			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			DbRowHandler handler = cache.GetHandler(cache.Model.GetTable(row.GetType()));

			handler.Delete(row);
		}

		/// <summary>
		/// All four bulk shortcuts pass false as the flag and return the handler's MultipleResult;
		/// rows is not checked here.
		/// </summary>
		public static MultipleResult InsertAll<T>(this IDbRowHandler<T> handler, IEnumerable<T> rows)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.InsertAll(rows, false);
		}

		public static MultipleResult UpdateAll<T>(this IDbRowHandler<T> handler, IEnumerable<T> rows)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.UpdateAll(rows, false);
		}

		public static MultipleResult UpsertAll<T>(this IDbRowHandler<T> handler, IEnumerable<T> rows)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.UpsertAll(rows, false);
		}

		public static MultipleResult DeleteAll<T>(this IDbRowHandler<T> handler, IEnumerable<T> rows)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			return handler.DeleteAll(rows, false);
		}
	}
}
