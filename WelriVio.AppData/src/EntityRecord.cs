/*
 * Holds one page of entity query results and the rows behind each record. EntityQueryResult keeps
 * the records returned for a query. When more records exist, it builds the follow-up query by
 * moving Skip past the records already received. A shared Offline instance stands for a data
 * source that could not be reached. EntityRecord pairs a main row with rows fetched through named
 * references, and its indexers read an attribute from the row chosen by the path's RefName.
 */
using System;
using System.Collections.Generic;
using WelriVio.Data;
using WelriVio.Metadata;

namespace WelriVio.AppData
{
	public sealed class EntityQueryResult
	{
		private readonly EntityQuery _query;
		public IReadOnlyList<EntityRecord> Records { get; }
		public bool HasMoreResults { get; }
		public bool DataSourceOffline { get; }

		public EntityQueryResult(EntityQuery query, IReadOnlyList<EntityRecord> records, bool hasMoreResults)
		{
			_query = query;
			Records = records;
			// A page with zero records never reports more results, so paging stops even if the
			// source claimed otherwise.
			HasMoreResults = hasMoreResults && Records.Count != 0;
		}

		private EntityQueryResult()
		{
			Records = new EntityRecord[0];
			DataSourceOffline = true;
		}

		public EntityQuery GetNextQuery()
		{
			if (!HasMoreResults)
				return null;
			EntityQuery next = _query.Clone();
			// Example: Skip null with 50 records gives Skip 50, and the next page of 50 gives 100.
			next.Skip = next.Skip.GetValueOrDefault() + Records.Count;
			return next;
		}

		/// <summary>
		/// Records is empty and HasMoreResults is false, so GetNextQuery on this instance returns
		/// null.
		/// </summary>
		public static EntityQueryResult Offline { get; } = new EntityQueryResult();
	}

	public sealed class EntityRecord
	{
		public RemoteRow Row { get; }
		public IReadOnlyDictionary<string, RemoteRow> References { get; private set; }

		public EntityRecord(RemoteRow row, IReadOnlyDictionary<string, RemoteRow> references)
		{
			Row = row ?? throw new ArgumentNullException(nameof(row));
			References = references;
		}

		internal void UpdateReference(string refName, RemoteRow row)
		{
			// The constructor stores the given dictionary as is, so copying into a new one leaves
			// the caller's instance unchanged. An entry with the same name is replaced.
			var fields = new Dictionary<string, RemoteRow>();
			if (References != null)
			{
				foreach (var kvp in References)
					fields[kvp.Key] = kvp.Value;
			}
			fields[refName] = row;
			References = fields;
		}

		public object this[AttributePathInfo attribute]
		{
			get
			{
				// A null RefName reads from the main row. A reference that is absent or maps to a
				// null row yields null.
				if (attribute.RefName == null)
				{
					return ((RowBase)Row)[attribute.AttributeName];
				}
				else if (References != null && 
					References.TryGetValue(attribute.RefName, out var refRow))
				{
					return ((RowBase)refRow)?[attribute.AttributeName];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Uses the same lookup as the AttributePathInfo indexer.
		/// </summary>
		public object this[AttributePath attribute]
		{
			get
			{
				if (attribute.RefName == null)
				{
					return ((RowBase)Row)[attribute.AttributeName];
				}
				else if (References != null &&
					References.TryGetValue(attribute.RefName, out var refRow))
				{
					return ((RowBase)refRow)?[attribute.AttributeName];
				}
				else
				{
					return null;
				}
			}
		}
	}
}
