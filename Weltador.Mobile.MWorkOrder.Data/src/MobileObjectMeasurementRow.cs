/*
 * Holds one table row for a measurement reading: measured, recorded and meter flip values, the
 * meter, test point and test sequence identifiers, the Contract and MchCode codes, a registration
 * date, notes and an optional MeasurementType. Getters return the private field. Setters compare
 * with != and call the inherited SetProperty, passing the field by ref and the property name, only
 * when the value changes, so re-assigning an equal value makes no call. TestPntSeq and ValuesSeq
 * together form the declared unique index, and both are non-nullable Int64 values that read 0
 * until set.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Uniqueness applies to the pair, so two rows may share a TestPntSeq as long as their
    /// ValuesSeq differs, for example (7, 1) and (7, 2).
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_object_measurement", Unique = true, Columns = "TestPntSeq, ValuesSeq")]
    public class MobileObjectMeasurementRow : RowBase
    {
        private String _contract;
        private String _mchCode;
        /// <summary>
        /// MeasuredValue, RecordedValue and MeterFlipValue are three separate nullable doubles;
        /// nothing in this class derives one from another or keeps them in step.
        /// </summary>
        private Double? _measuredValue;
        private String _measurementNote;
        /// <summary>
        /// This is a nullable value type, so null means no type is set, and in the setter null to
        /// null is not a change.
        /// </summary>
        private MeasurementType? _measurementType;
        private Double? _meterFlipValue;
        private String _meterId;
        private String _parameterCode;
        private Double? _recordedValue;
        private DateTime? _regDate;
        private String _remark;
        /// <summary>
        /// Unlike the key columns, this one is Int64?, so it may stay null.
        /// </summary>
        private Int64? _resourceSeq;
        private Int64 _testPntSeq;
        private String _testPointId;
        private String _testSequenceId;
        private Int64 _valuesSeq;

        [Column(Storage = "_contract")]
        public String Contract
        {
            get { return this._contract; }
            set
            {
                // String != is ordinal and case-sensitive, so changing "ab" to "AB" calls
                // SetProperty, and null and "" count as different.
                if (this._contract != value)
                {
                    base.SetProperty(ref this._contract, value, "Contract");
                }
            }
        }

        [Column(Storage = "_mchCode")]
        public String MchCode
        {
            get { return this._mchCode; }
            set
            {
                if (this._mchCode != value)
                {
                    base.SetProperty(ref this._mchCode, value, "MchCode");
                }
            }
        }

        [Column(Storage = "_measuredValue")]
        public Double? MeasuredValue
        {
            get { return this._measuredValue; }
            set
            {
                // Lifted != on Double? treats two nulls as equal, but NaN != NaN is true, so
                // assigning NaN over a stored NaN calls SetProperty every time.
                if (this._measuredValue != value)
                {
                    base.SetProperty(ref this._measuredValue, value, "MeasuredValue");
                }
            }
        }

        [Column(Storage = "_measurementNote")]
        public String MeasurementNote
        {
            get { return this._measurementNote; }
            set
            {
                if (this._measurementNote != value)
                {
                    base.SetProperty(ref this._measurementNote, value, "MeasurementNote");
                }
            }
        }

        [Column(Storage = "_measurementType")]
        public MeasurementType? MeasurementType
        {
            get { return this._measurementType; }
            set
            {
                if (this._measurementType != value)
                {
                    base.SetProperty(ref this._measurementType, value, "MeasurementType");
                }
            }
        }

        [Column(Storage = "_meterFlipValue")]
        public Double? MeterFlipValue
        {
            get { return this._meterFlipValue; }
            set
            {
                if (this._meterFlipValue != value)
                {
                    base.SetProperty(ref this._meterFlipValue, value, "MeterFlipValue");
                }
            }
        }

        [Column(Storage = "_meterId")]
        public String MeterId
        {
            get { return this._meterId; }
            set
            {
                if (this._meterId != value)
                {
                    base.SetProperty(ref this._meterId, value, "MeterId");
                }
            }
        }

        [Column(Storage = "_parameterCode")]
        public String ParameterCode
        {
            get { return this._parameterCode; }
            set
            {
                if (this._parameterCode != value)
                {
                    base.SetProperty(ref this._parameterCode, value, "ParameterCode");
                }
            }
        }

        [Column(Storage = "_recordedValue")]
        public Double? RecordedValue
        {
            get { return this._recordedValue; }
            set
            {
                if (this._recordedValue != value)
                {
                    base.SetProperty(ref this._recordedValue, value, "RecordedValue");
                }
            }
        }

        [Column(Storage = "_regDate")]
        public DateTime? RegDate
        {
            get { return this._regDate; }
            set
            {
                // DateTime equality looks only at ticks, so a RegDate with equal ticks but a
                // different Kind is seen as unchanged and the old Kind stays.
                if (this._regDate != value)
                {
                    base.SetProperty(ref this._regDate, value, "RegDate");
                }
            }
        }

        [Column(Storage = "_remark")]
        public String Remark
        {
            get { return this._remark; }
            set
            {
                if (this._remark != value)
                {
                    base.SetProperty(ref this._remark, value, "Remark");
                }
            }
        }

        [Column(Storage = "_resourceSeq")]
        public Int64? ResourceSeq
        {
            get { return this._resourceSeq; }
            set
            {
                if (this._resourceSeq != value)
                {
                    base.SetProperty(ref this._resourceSeq, value, "ResourceSeq");
                }
            }
        }

        /// <summary>
        /// This is a key column: on a new row it reads 0, and setting 0 at that point is not a
        /// change, so no SetProperty call is made.
        /// </summary>
        [Column(Storage = "_testPntSeq")]
        public Int64 TestPntSeq
        {
            get { return this._testPntSeq; }
            set
            {
                if (this._testPntSeq != value)
                {
                    base.SetProperty(ref this._testPntSeq, value, "TestPntSeq");
                }
            }
        }

        /// <summary>
        /// TestPointId is text kept apart from the numeric TestPntSeq; this class keeps no link
        /// between the two.
        /// </summary>
        [Column(Storage = "_testPointId")]
        public String TestPointId
        {
            get { return this._testPointId; }
            set
            {
                if (this._testPointId != value)
                {
                    base.SetProperty(ref this._testPointId, value, "TestPointId");
                }
            }
        }

        [Column(Storage = "_testSequenceId")]
        public String TestSequenceId
        {
            get { return this._testSequenceId; }
            set
            {
                if (this._testSequenceId != value)
                {
                    base.SetProperty(ref this._testSequenceId, value, "TestSequenceId");
                }
            }
        }

        [Column(Storage = "_valuesSeq")]
        public Int64 ValuesSeq
        {
            get { return this._valuesSeq; }
            set
            {
                // This is the second key column. Changing it on an existing row goes through the
                // same path as any other property, with no extra check here.
                if (this._valuesSeq != value)
                {
                    base.SetProperty(ref this._valuesSeq, value, "ValuesSeq");
                }
            }
        }
    }
}
