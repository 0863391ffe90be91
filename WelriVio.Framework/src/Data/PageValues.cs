/*
 * Carries values from one page to the next in one of two forms: a single item key, or a map from
 * names to values. Factories build one form or the other. All of them except FromItemKey return
 * null for empty input, and FromItemKey always returns an instance. Later the values become a
 * query filter through Apply, or function arguments through ExtractFunctionParameters. Only the
 * Base64 key and the dictionary are data members, so the plain key is rebuilt from Base64 when
 * first read after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// Passing values across pages.
    /// </summary>
    [DataContract]
    public sealed class PageValues
    {
        /// <summary>
        /// The key is serialized only in this Base64 form. _itemKey is not a data member, so it
        /// starts as null after deserialization until ItemKey decodes it.
        /// </summary>
        [DataMember] private readonly string _itemKeyBase64;
        private string _itemKey;
        [DataMember] private readonly Dictionary<string, object> _attributeValues;

        /// <summary>
        /// Get the item-key as separated-values string.
        /// </summary>
        public string ItemKey
        {
            get
            {
                // The decoded string is cached in _itemKey, so the Base64 is decoded at most once
                // per instance, and only when the key is actually read.
                if (_itemKey == null && _itemKeyBase64 != null)
                {
                    var itemKeyData = Convert.FromBase64String(_itemKeyBase64);
                    _itemKey = Encoding.UTF8.GetString(itemKeyData, 0, itemKeyData.Length);
                }
                return _itemKey;
            }
        }

        /// <summary>
        /// Create instance based on primary-key data.
        /// </summary>
        public static PageValues FromPrimaryKey(ObjPrimaryKey key)
        {
            // A null key, or a key that gives no separated-values string, yields null rather than
            // an instance holding a null key.
            var itemKey = key?.ToKeySeparatedValues();
            return itemKey == null ? null : new PageValues(itemKey);
        }

        /// <summary>
        /// Create instance based on primary-key data.
        /// </summary>
        public static PageValues FromItemKey(string itemKey)
        {
            return new PageValues(itemKey);
        }

        /// <summary>
        /// Create instance based on attribute values.
        /// </summary>
        public static PageValues FromAttributeValues(Dictionary<string, object> values)
        {
            return values == null || values.Count == 0 ? null : new PageValues(values);
        }

        /// <summary>
        /// Create instance based on nav-args (provider data).
        /// </summary>
        public static PageValues FromRecordData(CpiNavArg[] navArgs, RecordData recordData)
        {
            if (recordData == null)
                throw new ArgumentNullException(nameof(recordData));

            if (navArgs == null || navArgs.Length == 0)
                return null;

            var dict = new Dictionary<string, object>();
            // Names are assigned with the indexer, so a later nav-arg with the same Name
            // overwrites an earlier one instead of throwing.
            foreach (var arg in navArgs)
                dict[arg.Name] = recordData.ReadParamValue(arg.Value);
            return new PageValues(dict);
        }

        /// <summary>
        /// Create instance based on a column-value mapping.
        /// </summary>
        public static PageValues FromColumnValues(Dictionary<string, string> columns, Framework.Execution.Commands.CommandContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (columns == null || columns.Count == 0)
                return null;

            var dict = new Dictionary<string, object>();
            foreach (var column in columns)
                dict[column.Key] = context.ReadParamValue(column.Value);

            return new PageValues(dict);
        }

        /// <summary>
        /// Create instance based on a column-value mapping for field updates.
        /// </summary>
        public static PageValues FromColumnValues(Dictionary<string, string> columns, RecordData record)
        {
            if (record == null)
                throw new ArgumentNullException(nameof(record));

            if (columns == null || columns.Count == 0)
                return null;

            var dict = new Dictionary<string, object>();
            foreach (var column in columns)
                dict[column.Key] = record.ReadParamValue(column.Value);

            return new PageValues(dict);
        }

        /// <summary>
        /// Create instance based on a column-value mapping.
        /// </summary>
        public static PageValues FromNavArgs(CpiNavArg[] navArgs, Framework.Execution.Commands.CommandContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (navArgs == null || navArgs.Length == 0)
                return null;

            var dict = new Dictionary<string, object>();
            foreach (var column in navArgs)
                dict[column.Name] = context.ReadParamValue(column.Value);

            return new PageValues(dict);
        }

        /// <summary>
        /// Apply the mapped function-parameters into the given dict.
        /// </summary>
        public void ExtractFunctionParameters(IReadOnlyDictionary<string, string> mapping, Dictionary<string, object> into)
        {
            // Each mapping key names the target parameter and each mapping value names the source
            // attribute. Attributes absent here are skipped, and existing entries in the target
            // dictionary are overwritten. An item-key instance has no attribute values, so it
            // copies nothing.
            if (mapping != null && _attributeValues != null)
            {
                foreach (var entry in mapping)
                {
                    object value;
                    if (_attributeValues.TryGetValue(entry.Value, out value))
                        into[entry.Key] = value;
                }
            }
        }

        private PageValues(string itemKey)
        {
            _itemKey = itemKey;
            // The Base64 holds the key's UTF-8 bytes, for example "A" becomes "QQ==", and ItemKey
            // reverses exactly this encoding.
            _itemKeyBase64 = itemKey == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(itemKey));
        }

        private PageValues(Dictionary<string, object> values)
        {
            // The dictionary is kept by reference. FromAttributeValues passes the caller's own
            // dictionary, so the caller's later edits show up in Apply, while the other factories
            // build fresh dictionaries.
            _attributeValues = values;
        }

        /// <summary>
        /// Apply filter to fetch-operation.
        /// </summary>
        public void Apply(EntityQuery query)
        {
            // The item key takes precedence over attribute values. Going through the property
            // makes a deserialized instance decode its Base64 key first.
            if (ItemKey != null)
            {
                var key = ObjPrimaryKey.FromKeySeparatedValues(query.DataSource.Table, ItemKey);
                query.SetFilter(key);
            }
            else if (_attributeValues != null)
                query.SetFilter(_attributeValues);
        }

        /// <summary>
        /// Convert the values to dictionary.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            // Returns a copy, so callers may change it without affecting this instance. An
            // item-key instance yields an empty dictionary rather than null.
            return _attributeValues == null ? new Dictionary<string, object>() : new Dictionary<string, object>(_attributeValues);
        }
    }
}
