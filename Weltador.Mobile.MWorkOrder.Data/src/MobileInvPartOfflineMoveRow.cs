/*
 * Holds one offline stock move of an inventory part as a table-mapped row, and builds such rows
 * from scanned QR code text. CreateFromQRCodeData rejects unusable input, splits the text on the
 * vertical tab and maps each position to one property. IsParseValueNull decides per field whether
 * the text means no value, and the two numeric fields are then converted. Each property setter
 * writes its backing field through the inherited SetProperty, and only when the value changes. The
 * static separator is the only state shared across rows.
 */
using WelriVio.Data;
using System;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Stock move recorded offline; ExternalOfflineMoveId must be unique, so importing the same
    /// scanned code twice collides on the index.
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_inv_part_offline_move", Columns = "ExternalOfflineMoveId", Unique = true)]
    public class MobileInvPartOfflineMoveRow : RowBase
    {
        /// <summary>
        /// AutoCorrect, EntryMode, KeyMatch and Source have no QR code position, so rows built by
        /// CreateFromQRCodeData leave these four fields null until they are set through their
        /// properties.
        /// </summary>
        private string _autoCorrect;
        /// <summary>
        /// Activity sequence and quantity are nullable so that an empty or NULL QR field stays
        /// distinct from a real zero.
        /// </summary>
        private long? _activitySeq;
        private string _configurationId;
        private string _description;
        private string _engChgLevel;
        private string _entryMode;
        private string _externalOfflineMoveId;
        private string _fromContract;
        private string _fromLocationNo;
        private string _keyMatch;
        private string _lotBatchNo;
        private string _partNo;
        private double? _quantity;
        private string _serialNo;
        private string _toContract;
        private string _toLocationNo;
        private string _waivDevRejNo;
        private string _source;
        /// <summary>
        /// Vertical tab character that separates the fields in scanned QR code data.
        /// </summary>
        public static string SEPARATOR => "\u000b";
        /// <summary>
        /// Builds a row from QR code fields in a fixed order: move id, part, description, from site
        /// and location, to site and location, lot, serial, revision level, waiver number, activity
        /// sequence, configuration id and quantity. Returns null for empty data, data without the
        /// separator, or fewer than 14 fields. Extra fields beyond index 13 are ignored.
        /// </summary>
        public static MobileInvPartOfflineMoveRow CreateFromQRCodeData(string qrCodeData)
        {
            // Data with no separator cannot hold 14 fields, so it is rejected before splitting.
            if (string.IsNullOrEmpty(qrCodeData) || !qrCodeData.Contains(SEPARATOR.ToString())) return null;

            // StringSplitOptions.None keeps empty entries, so positions stay fixed:
            // "M1\v\vDesc..." gives an empty part number at index 1, which becomes null, instead
            // of shifting Description into PartNo.
            string[] qrCodeDataArray = null;
            if (SEPARATOR.GetType() == typeof(string))
                qrCodeDataArray = qrCodeData.Split(new string[] { SEPARATOR }, StringSplitOptions.None);

            // More than 13 means at least 14 fields, indexes 0 to 13, which the initializer below
            // reads.
            if (qrCodeDataArray != null && qrCodeDataArray.Length > 13)
            {
                var mobileInvPartOfflineMoveRow = new MobileInvPartOfflineMoveRow()
                {
                    ExternalOfflineMoveId = IsParseValueNull(qrCodeDataArray[0]) ? null : qrCodeDataArray[0],
                    PartNo = IsParseValueNull(qrCodeDataArray[1]) ? null : qrCodeDataArray[1],
                    Description = IsParseValueNull(qrCodeDataArray[2]) ? null : qrCodeDataArray[2],
                    FromContract = IsParseValueNull(qrCodeDataArray[3]) ? null : qrCodeDataArray[3],
                    FromLocationNo = IsParseValueNull(qrCodeDataArray[4]) ? null : qrCodeDataArray[4],
                    ToContract = IsParseValueNull(qrCodeDataArray[5]) ? null : qrCodeDataArray[5],
                    ToLocationNo = IsParseValueNull(qrCodeDataArray[6]) ? null : qrCodeDataArray[6],
                    LotBatchNo = IsParseValueNull(qrCodeDataArray[7]) ? null : qrCodeDataArray[7],
                    SerialNo = IsParseValueNull(qrCodeDataArray[8]) ? null : qrCodeDataArray[8],
                    EngChgLevel = IsParseValueNull(qrCodeDataArray[9]) ? null : qrCodeDataArray[9],
                    WaivDevRejNo = IsParseValueNull(qrCodeDataArray[10]) ? null : qrCodeDataArray[10],
                    ActivitySeq = IsParseValueNull(qrCodeDataArray[11]) ? null : (long?)Convert.ToInt64(qrCodeDataArray[11]),
                    ConfigurationId = IsParseValueNull(qrCodeDataArray[12]) ? null : qrCodeDataArray[12],
                    Quantity = IsParseValueNull(qrCodeDataArray[13]) ? null : (double?)Convert.ToDouble(qrCodeDataArray[13]),
                };
                // Field text is copied untrimmed: a field " P-100" keeps its leading space. Only
                // IsParseValueNull turns a field into null.
                return mobileInvPartOfflineMoveRow;
            }

            // Reached when the split yields 13 or fewer pieces, for example 12 separators giving
            // 13 fields. Empty text and text with no separator were already turned away by the
            // first check.
            return null;
        }
        /// <summary>
        /// Empty text and the word NULL in any letter case both count as no value, so "null" and
        /// "Null" also become null.
        /// </summary>
        private static bool IsParseValueNull(string stringValue)
        {
            // The ordinal ignore-case comparison matches "NULL", "null" and "nUlL", but not "NULL
            // " with a trailing space or " null", which stay as text. A null input is caught by
            // IsNullOrEmpty before Compare runs.
            return string.IsNullOrEmpty(stringValue) || (string.Compare(stringValue, "NULL", StringComparison.OrdinalIgnoreCase) == 0);
        }
        /// <summary>
        /// All backing fields start as null. The factory's initializer assigns only the fourteen
        /// fields it reads, so the rest keep that default.
        /// </summary>
        public MobileInvPartOfflineMoveRow()
        {
        }

        [Column(Storage = "_activitySeq")]
        public long? ActivitySeq
        {
            get { return _activitySeq; }
            set
            {
                // Because of this check, SetProperty runs only on a real change. For example,
                // setting ActivitySeq from 10 to 10 does nothing, while 10 to null calls it, since
                // the lifted != treats null as different from any value.
                if (_activitySeq != value)
                {
                    SetProperty<long?>(ref _activitySeq, value, nameof(ActivitySeq));
                }
            }
        }

        [Column(Storage = "_autoCorrect")]
        public string AutoCorrect
        {
            get { return _autoCorrect; }
            set
            {
                // Strings compare by content with !=, so assigning an equal but separate string
                // instance does not call SetProperty. Every string property below follows the same
                // pattern.
                if (_autoCorrect != value)
                {
                    SetProperty<string>(ref _autoCorrect, value, nameof(AutoCorrect));
                }
            }
        }

        [Column(Storage = "_configurationId")]
        public string ConfigurationId
        {
            get { return _configurationId; }
            set
            {
                if (_configurationId != value)
                {
                    SetProperty<string>(ref _configurationId, value, nameof(ConfigurationId));
                }
            }
        }

        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty<string>(ref _description, value, nameof(Description));
                }
            }
        }

        [Column(Storage = "_engChgLevel")]
        public string EngChgLevel
        {
            get { return _engChgLevel; }
            set
            {
                if (_engChgLevel != value)
                {
                    SetProperty<string>(ref _engChgLevel, value, nameof(EngChgLevel));
                }
            }
        }

        [Column(Storage = "_entryMode")]
        public string EntryMode
        {
            get { return _entryMode; }
            set
            {
                if (_entryMode != value)
                {
                    SetProperty<string>(ref _entryMode, value, nameof(EntryMode));
                }
            }
        }

        /// <summary>
        /// CreateFromQRCodeData sets this to null when field 0 is empty or NULL. A row can
        /// therefore exist in memory without this mandatory value, and two scans with the same id
        /// give two rows sharing one key.
        /// </summary>
        [Column(Storage = "_externalOfflineMoveId", Mandatory = true)]
        public string ExternalOfflineMoveId
        {
            get { return _externalOfflineMoveId; }
            set
            {
                if (_externalOfflineMoveId != value)
                {
                    SetProperty<string>(ref _externalOfflineMoveId, value, nameof(ExternalOfflineMoveId));
                }
            }
        }

        [Column(Storage = "_fromContract")]
        public string FromContract
        {
            get { return _fromContract; }
            set
            {
                if (_fromContract != value)
                {
                    SetProperty<string>(ref _fromContract, value, nameof(FromContract));
                }
            }
        }

        [Column(Storage = "_fromLocationNo")]
        public string FromLocationNo
        {
            get { return _fromLocationNo; }
            set
            {
                if (_fromLocationNo != value)
                {
                    SetProperty<string>(ref _fromLocationNo, value, nameof(FromLocationNo));
                }
            }
        }

        [Column(Storage = "_keyMatch")]
        public string KeyMatch
        {
            get { return _keyMatch; }
            set
            {
                if (_keyMatch != value)
                {
                    SetProperty<string>(ref _keyMatch, value, nameof(KeyMatch));
                }
            }
        }

        [Column(Storage = "_lotBatchNo")]
        public string LotBatchNo
        {
            get { return _lotBatchNo; }
            set
            {
                if (_lotBatchNo != value)
                {
                    SetProperty<string>(ref _lotBatchNo, value, nameof(LotBatchNo));
                }
            }
        }

        [Column(Storage = "_partNo")]
        public string PartNo
        {
            get { return _partNo; }
            set
            {
                if (_partNo != value)
                {
                    SetProperty<string>(ref _partNo, value, nameof(PartNo));
                }
            }
        }

        [Column(Storage = "_quantity")]
        public double? Quantity
        {
            get { return _quantity; }
            set
            {
                // For double?, != is true whenever either side is NaN. Assigning NaN therefore
                // calls SetProperty every time, even when the field already holds NaN.
                if (_quantity != value)
                {
                    SetProperty<double?>(ref _quantity, value, nameof(Quantity));
                }
            }
        }

        [Column(Storage = "_serialNo")]
        public string SerialNo
        {
            get { return _serialNo; }
            set
            {
                if (_serialNo != value)
                {
                    SetProperty<string>(ref _serialNo, value, nameof(SerialNo));
                }
            }
        }

        /// <summary>
        /// No QR position feeds Source, so callers that need it must assign it after
        /// CreateFromQRCodeData returns.
        /// </summary>
        [Column(Storage = "_source")]
        public string Source
        {
            get { return _source; }
            set
            {
                if (_source != value)
                {
                    SetProperty<string>(ref _source, value, nameof(Source));
                }
            }
        }

        [Column(Storage = "_toContract")]
        public string ToContract
        {
            get { return _toContract; }
            set
            {
                if (_toContract != value)
                {
                    SetProperty<string>(ref _toContract, value, nameof(ToContract));
                }
            }
        }

        [Column(Storage = "_toLocationNo")]
        public string ToLocationNo
        {
            get { return _toLocationNo; }
            set
            {
                if (_toLocationNo != value)
                {
                    SetProperty<string>(ref _toLocationNo, value, nameof(ToLocationNo));
                }
            }
        }

        [Column(Storage = "_waivDevRejNo")]
        public string WaivDevRejNo
        {
            get { return _waivDevRejNo; }
            set
            {
                if (_waivDevRejNo != value)
                {
                    // nameof keeps the name passed to SetProperty in step with the property if it
                    // is renamed. The Storage text in each Column attribute is a plain string and
                    // must be kept equal to its backing field name by hand.
                    SetProperty<string>(ref _waivDevRejNo, value, nameof(WaivDevRejNo));
                }
            }
        }
    }
}
