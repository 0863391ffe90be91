/*
 * Describes a named index over one or more columns. Create returns null for an empty name, a null
 * column list, or a list with no non-null column.
 */
using System.Linq;
using System.Collections.Generic;

namespace WelriVio.Database
{
	public class MetaIndex : IMetaIndex
	{
		public static IMetaIndex Create(string indexName, IEnumerable<IMetaDataMember> columns, bool unique)
		{
			if (string.IsNullOrEmpty(indexName) ||
				columns == null ||
				!columns.Any(x => x != null))
			{
				return null;
			}

			// Nulls are dropped and the rest copied to an array, so later changes to the caller's
			// sequence do not reach Columns.
			return new MetaIndex(indexName, columns.Where(x => x != null).ToArray(), unique);
		}

		#region Properties associated with IMetaIndex

		/// <summary>
		/// Implements <see cref="IMetaIndex.IndexName" />.
		/// </summary>
		public string IndexName { get; private set; }

		/// <summary>
		/// Implements <see cref="IMetaIndex.Columns" />.
		/// </summary>
		public IEnumerable<IMetaDataMember> Columns { get; private set; }

		/// <summary>
		/// Implements <see cref="IMetaIndex.Unique" />.
		/// </summary>
		public bool Unique { get; private set; }

		#endregion

		protected MetaIndex(string indexName, IEnumerable<IMetaDataMember> columns, bool unique)
		{
			IndexName = indexName;
			Columns = columns;
			Unique = unique;
		}
	}
}
