/*
 * Holds one field's value for a queued row change, both as a plain object for binding and as a
 * byte array for storage. Setting Value also raises a notification for ByteData, because ByteData
 * is computed from Value. When the member carries an enumeration, ByteData turns local enum values
 * into server values on the way out and back on the way in.
 */
using System.Linq.Expressions;
using System.Reflection;
using WelriVio.Database;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    public class TransitionChange: ObservableBase
    {
        private object _value;

        public IMetaDataMember Member { get; private set; }
        public string FieldName { get; private set; }

        public TransitionChange(IMetaDataMember member)
        {
            Member = member;
            FieldName = Member.ColumnName;
        }

        public TransitionChange(string fieldName)
        {
            FieldName = fieldName;
        }

        public object Value
        {
            get { return _value; }
            set {
                // The test compares object references, so an equal boxed value held in a different
                // object still counts as a change.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(() => Value);
                    OnPropertyChanged(() => ByteData);
                }
            }
        }

        public byte[] ByteData
        {
            get
            {
                var value = Value;
                if(value != null && value.GetType().GetTypeInfo().IsEnum && Member != null && Member.Enumeration != null)
                {
                    value = EnumerationHelper.ServerValue(Member.Enumeration, value);
                }
                return BinarySerializerHelper.ObjectToByteArray(value);
            }
            set
            {
                var obj = BinarySerializerHelper.ByteArrayToObject(value);
                // Only string results are mapped back to local enum values; when Member is null,
                // as with the name-only constructor, the result is kept as it is.
                if (Member != null && Member.Enumeration != null && obj is string strValue)
                {
                    obj = EnumerationHelper.LocalValue(Member.Enumeration, strValue);
                }
                Value = obj;
            }
        }
    }
}
