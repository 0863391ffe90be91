/*
 * Maps a local table row that holds a description text for one key value within one key type. The
 * unique index over KeyType and KeyValue allows one description per pair. Each setter hands a
 * value to SetProperty only when it differs from the stored one.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// A description in the user's language for a key of a given type (such as ON_HOLD_REASON).
	/// </summary>
	[Table]
	[Index(Name = "ix_language_description", Columns = "KeyType, KeyValue", Unique = true)]
	public class LanguageDescriptionRow : RowBase
	{
        private string _keyType;
        private string _keyValue;
        private string _description;

        /// <summary>
        /// KeyType and KeyValue are both mandatory and together form the unique key, so rows of
        /// different key types may share the same KeyValue.
        /// </summary>
        [Column(Storage = "_keyType", Mandatory = true)]
        public string KeyType
        {
            get { return _keyType; }
            set
            {
                if (_keyType != value)
                {
                    SetProperty(ref _keyType, value, "KeyType");
                }
            }
        }

        [Column(Storage = "_keyValue", Mandatory = true)]
        public string KeyValue
        {
            get { return _keyValue; }
            set
            {
                if (_keyValue != value)
                {
                    SetProperty(ref _keyValue, value, "KeyValue");
                }
            }
        }

        /// <summary>
        /// Description is the only optional column of the row and may be null.
        /// </summary>
        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value, "Description");
                }
            }
        }
	}
}
