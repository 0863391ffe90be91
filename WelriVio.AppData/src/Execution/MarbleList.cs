/*
 * A List<object> that carries the element type of a collection variable. TryConvertAndAdd converts
 * each value through ExecutionUtils.TryConvert against that type before adding it. Clone copies
 * the elements into a new list that shares the same TypeInfo. GetIndex finds rows by object key or
 * primary key rather than by reference.
 */
using WelriVio.AppData.Execution.Procedures;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.AppData.Execution
{
    public sealed class MarbleList : List<object>
    {
        public CpiTypeInfo TypeInfo { get; }

        public MarbleList(CpiTypeInfo typeInfo)
        {
            TypeInfo = typeInfo ?? throw new ArgumentNullException(nameof(typeInfo));
        }

        public MarbleList(IEnumerable<object> collection, CpiTypeInfo typeInfo) : base(collection)
        {
            // Clone uses this constructor, so a clone shares the same TypeInfo instance and holds
            // the same element objects.
            TypeInfo = typeInfo; // may be null
        }

        public MarbleList Clone()
        {
            return new MarbleList(this, TypeInfo);
        }

        public bool TryConvertAndAdd(object value)
        {
            // Empty strings are stored as null, and a null value always converts and is added.
            if (Equals(value, string.Empty))
            {
                value = null;
            }

            if (!ExecutionUtils.TryConvert(value,
                TypeInfo.DataType,
                TypeInfo.SubType,
                isCollection: false, out value))
            {
                return false;
            }

            Add(value);
            return true;
        }

        public int GetIndex(ProcedureContext context, object value)
        {
            if (value is RemoteRow row)
            {
                var rows = this.Cast<RemoteRow>().ToList();

                // Rows are matched by ObjKey first; a row without an ObjKey goes straight to the
                // primary-key search.
                var index = (row.ObjKey != null) ? rows.FindIndex(x => x.ObjKey == row.ObjKey) : -1;

                if (index < 0)
                {
                    // For some reason the object is read twice => 2 instances are created => indexOf fails sometimes
                    // So lets find another instance with the same key
                    var pk = row.GetPrimaryKeysString(context.Metadata.MetaModel, context.ProjectionName);

                    // The fallback returns the first row whose primary-key string equals that of
                    // the searched row; when nothing matches, -1 is returned.
                    var firstIndex = 0;
                    foreach (var x in rows)
                    {
                        if (x.GetPrimaryKeysString(context.Metadata.MetaModel, context.ProjectionName) == pk)
                        {
                            return firstIndex;
                        }
                        ++firstIndex;
                    }
                }

                return index;
            }

            // Values that are not rows use List.IndexOf, which compares with object.Equals.
            return IndexOf(value);
        }
    }

}
