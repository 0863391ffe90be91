/*
 * Builds and compares composite keys that identify a row as a table plus member/value pairs.
 * FromRow reads values from an object, resolving the table by CLR type or, for a RemoteRow, by
 * name. FromValues looks members up by column name. Both return null instead of a key when a value
 * is null or a member repeats, and FromValues also does so when a column is unknown. Values are
 * sorted by member index, so equality and hashing do not depend on input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Database;

namespace WelriVio.Data
{
	/// <summary>
	/// A class that indicates a set of obj connections to follow.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class ObjConnectionAttribute : Attribute
	{
		public string LuNameColumn { get; set; }
		public string KeyRefColumn { get; set; }
	}

	public sealed class ObjKey : IEquatable<ObjKey>
	{
		private readonly IMetaTable _table;
		private readonly Tuple<IMetaDataMember, object>[] _values;
		public IMetaTable Table => _table;
		public IEnumerable<Tuple<IMetaDataMember, object>> Values => _values;

		public static ObjKey FromRow(IMetaModel metaModel, IEnumerable<IMetaDataMember> members, object row)
		{
			if (metaModel == null)
				throw new ArgumentNullException(nameof(metaModel));
			if (row == null)
				throw new ArgumentNullException(nameof(row));

			var remoteRow = row as RemoteRow;
			var table = remoteRow == null ? metaModel.GetTable(row.GetType()) : metaModel.GetTable(remoteRow.TableName);
			if (table == null)
				throw new ArgumentException(nameof(row));

			var values = new List<Tuple<IMetaDataMember, object>>();
			foreach (var member in members)
			{
				if (values.Any(x => x.Item1 == member))
				{
					return null;
				}
				var value = member.GetValue(row);
				if (value == null)
				{
					return null;
				}
				values.Add(Tuple.Create(member, value));
			}
			return new ObjKey(table, values.ToArray());
		}

		public static ObjKey FromValues(IMetaTable table, IEnumerable<KeyValuePair<string, object>> data)
		{
			if (table == null)
				throw new ArgumentNullException(nameof(table));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			var values = new List<Tuple<IMetaDataMember, object>>();
			foreach (var keyValue in data)
			{
				if (keyValue.Value == null)
				{
					return null;
				}
				var member = table.FindMemberByColumnName(keyValue.Key);
				if (member == null || values.Any(x => x.Item1 == member))
				{
					return null;
				}
				values.Add(Tuple.Create(member, keyValue.Value));
			}
			return new ObjKey(table, values.ToArray());
		}

		private ObjKey(IMetaTable table, Tuple<IMetaDataMember, object>[] values)
		{
			_table = table;
			// Sorting by member Index gives a canonical order: values given as (B,2),(A,1) with
			// A.Index 0 are stored as (A,1),(B,2) and equal a key built in the other order.
			Array.Sort(values, (x, y) => x.Item1.Index.CompareTo(y.Item1.Index));
			_values = values;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ObjKey);
		}

		public bool Equals(ObjKey other)
		{
			if (other == null)
			{
				return false;
			}
			if (this == other)
			{
				return true;
			}
			if (_table != other._table)
			{
				return false;
			}
			if (_values.Length != other._values.Length)
			{
				return false;
			}
			for (var i = 0; i < _values.Length; i++)
			{
				// Tuples compare by their items' Equals, so both the member reference and the
				// boxed value must match.
				if (!Equals(_values[i], other._values[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			var result = _table.GetHashCode();
			result = CombineHashCodes(result, _values.Length.GetHashCode());
			for (var i = 0; i < _values.Length; i++)
			{
				var value = _values[i];
				// Tuple hashes combine member and value hashes, consistent with the tuple equality
				// used in Equals.
				result = CombineHashCodes(result, value == null ? 13 : value.GetHashCode());
			}
			return result;
		}

		private static int CombineHashCodes(int h1, int h2)
		{
			return ((h1 << 5) + h1) ^ h2;
		}
	}
}
