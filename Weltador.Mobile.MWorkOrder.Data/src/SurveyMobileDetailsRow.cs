/*
 * Holds one row of survey settings as typed properties that a table mapping picks up through the
 * Table, Index and Column attributes. Each public property reads its private backing field. Its
 * setter passes a new value, together with the property's name, to the inherited SetProperty, but
 * only when that value differs from the stored one, so assigning an equal value makes no
 * SetProperty call. CompanyId, SeqNo and SurveyId together form the unique index. The first and
 * last are marked mandatory, and SeqNo is a non-nullable double, so it always holds a number and
 * starts at zero on a new instance.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using System;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.Data;

    /// <summary>
    /// Declares the class as a table and its three key columns as a unique index. A row with
    /// CompanyId "C1", SeqNo 1 and SurveyId "S1" and another with the same CompanyId and SurveyId
    /// but SeqNo 2 are distinct keys, while repeating all three values gives the same key.
    /// </summary>
    [Table]
    [Index(Name = "ix_survey_mobile_details", Columns = "CompanyId, SeqNo, SurveyId", Unique = true)]
    public class SurveyMobileDetailsRow : RowBase
    {
        /// <summary>
        /// Nullable FndBoolean fields keep null apart from every assigned value, so an unset flag
        /// stays distinguishable from any set one.
        /// </summary>
        private FndBoolean? _alwaysStartNew;

        private FndBoolean? _answerOnce;

        private FndBoolean? _autoComplete;

        private string _companyId;

        private string _contractId;

        private string _customerNo;

        /// <summary>
        /// LineNo is a nullable double, so null and 0.0 are different states, unlike SeqNo below.
        /// </summary>
        private double? _lineNo;

        private FndBoolean? _loopSurvey;

        private string _loopText;

        private MaintConnectionType? _maintConnectionType;

        private string _mchCode;

        private string _mchCodeContract;

        private string _mchType;

        private FndBoolean? _mobileSurvey;

        private MobileWorkflowType? _mobileWorkflow;

        private string _orgCode;

        /// <summary>
        /// PmNo is a nullable long: null and 0 differ, so assigning 0 to an unset row counts as a
        /// change.
        /// </summary>
        private long? _pmNo;

        private string _pmRevision;

        private string _priorityId;

        private double? _rank;

        private string _routeId;

        /// <summary>
        /// SeqNo is non-nullable and belongs to the unique index. A new row therefore starts at 0.0
        /// until assigned, and two unassigned rows with matching CompanyId and SurveyId would share
        /// the key.
        /// </summary>
        private double _seqNo;

        private FndBoolean? _showEnd;

        private FndBoolean? _showIntro;

        private string _surveyId;

        private FndBoolean? _tempSave;

        private string _woContract;

        private string _workTypeId;

        #region Properties

        /// <summary>
        /// Storage names the backing field this column maps to, so the string has to keep matching
        /// the field's name if either is renamed.
        /// </summary>
        [Column(Storage = "_alwaysStartNew")]
        public FndBoolean? AlwaysStartNew
        {
            get { return this._alwaysStartNew; }
            set
            {
                // The lifted != on a nullable treats null and a value as different and two nulls
                // as equal, so assigning null over null skips SetProperty.
                if (this._alwaysStartNew != value)
                {
                    // The field is passed by reference and the setter never assigns it directly,
                    // so the stored value changes only through the inherited SetProperty.
                    this.SetProperty(ref this._alwaysStartNew, value, "AlwaysStartNew");
                }
            }
        }

        [Column(Storage = "_answerOnce")]
        public FndBoolean? AnswerOnce
        {
            get { return this._answerOnce; }
            set
            {
                if (this._answerOnce != value)
                {
                    this.SetProperty(ref this._answerOnce, value, "AnswerOnce");
                }
            }
        }

        [Column(Storage = "_autoComplete")]
        public FndBoolean? AutoComplete
        {
            get { return this._autoComplete; }
            set
            {
                if (this._autoComplete != value)
                {
                    this.SetProperty(ref this._autoComplete, value, "AutoComplete");
                }
            }
        }

        /// <summary>
        /// CompanyId is marked mandatory and is the first column of the unique index.
        /// </summary>
        [Column(Storage = "_companyId", Mandatory = true)]
        public string CompanyId
        {
            get { return this._companyId; }
            set
            {
                // String != compares contents ordinally, so "abc" replacing "ABC" counts as a
                // change, and so does null replacing an empty string.
                if (this._companyId != value)
                {
                    this.SetProperty(ref this._companyId, value, "CompanyId");
                }
            }
        }

        [Column(Storage = "_contractId")]
        public string ContractId
        {
            get { return this._contractId; }
            set
            {
                if (this._contractId != value)
                {
                    this.SetProperty(ref this._contractId, value, "ContractId");
                }
            }
        }

        [Column(Storage = "_customerNo")]
        public string CustomerNo
        {
            get { return this._customerNo; }
            set
            {
                if (this._customerNo != value)
                {
                    this.SetProperty(ref this._customerNo, value, "CustomerNo");
                }
            }
        }

        [Column(Storage = "_lineNo")]
        public double? LineNo
        {
            get { return this._lineNo; }
            set
            {
                // For double?, assigning NaN over a stored NaN still calls SetProperty, because
                // NaN never compares equal to itself.
                if (this._lineNo != value)
                {
                    this.SetProperty(ref this._lineNo, value, "LineNo");
                }
            }
        }

        [Column(Storage = "_loopSurvey")]
        public FndBoolean? LoopSurvey
        {
            get { return this._loopSurvey; }
            set
            {
                if (this._loopSurvey != value)
                {
                    this.SetProperty(ref this._loopSurvey, value, "LoopSurvey");
                }
            }
        }

        [Column(Storage = "_loopText")]
        public string LoopText
        {
            get { return this._loopText; }
            set
            {
                if (this._loopText != value)
                {
                    this.SetProperty(ref this._loopText, value, "LoopText");
                }
            }
        }

        /// <summary>
        /// The property has the same name as its type; the type name in the declaration still
        /// resolves to the enum-like type, not the property.
        /// </summary>
        [Column(Storage = "_maintConnectionType")]
        public MaintConnectionType? MaintConnectionType
        {
            get { return this._maintConnectionType; }
            set
            {
                if (this._maintConnectionType != value)
                {
                    this.SetProperty(ref this._maintConnectionType, value, "MaintConnectionType");
                }
            }
        }

        [Column(Storage = "_mchCode")]
        public string MchCode
        {
            get { return this._mchCode; }
            set
            {
                if (this._mchCode != value)
                {
                    this.SetProperty(ref this._mchCode, value, "MchCode");
                }
            }
        }

        [Column(Storage = "_mchCodeContract")]
        public string MchCodeContract
        {
            get { return this._mchCodeContract; }
            set
            {
                if (this._mchCodeContract != value)
                {
                    this.SetProperty(ref this._mchCodeContract, value, "MchCodeContract");
                }
            }
        }

        [Column(Storage = "_mchType")]
        public string MchType
        {
            get { return this._mchType; }
            set
            {
                if (this._mchType != value)
                {
                    this.SetProperty(ref this._mchType, value, "MchType");
                }
            }
        }

        [Column(Storage = "_mobileSurvey")]
        public FndBoolean? MobileSurvey
        {
            get { return this._mobileSurvey; }
            set
            {
                if (this._mobileSurvey != value)
                {
                    this.SetProperty(ref this._mobileSurvey, value, "MobileSurvey");
                }
            }
        }

        [Column(Storage = "_mobileWorkflow")]
        public MobileWorkflowType? MobileWorkflow
        {
            get { return this._mobileWorkflow; }
            set
            {
                if (this._mobileWorkflow != value)
                {
                    this.SetProperty(ref this._mobileWorkflow, value, "MobileWorkflow");
                }
            }
        }

        [Column(Storage = "_orgCode")]
        public string OrgCode
        {
            get { return this._orgCode; }
            set
            {
                if (this._orgCode != value)
                {
                    this.SetProperty(ref this._orgCode, value, "OrgCode");
                }
            }
        }

        [Column(Storage = "_pmNo")]
        public long? PmNo
        {
            get { return this._pmNo; }
            set
            {
                // Null and 0 compare as different here, so the first 0 assigned to an unset PmNo
                // reaches SetProperty.
                if (this._pmNo != value)
                {
                    this.SetProperty(ref this._pmNo, value, "PmNo");
                }
            }
        }

        [Column(Storage = "_pmRevision")]
        public string PmRevision
        {
            get { return this._pmRevision; }
            set
            {
                if (this._pmRevision != value)
                {
                    this.SetProperty(ref this._pmRevision, value, "PmRevision");
                }
            }
        }

        [Column(Storage = "_priorityId")]
        public string PriorityId
        {
            get { return this._priorityId; }
            set
            {
                if (this._priorityId != value)
                {
                    this.SetProperty(ref this._priorityId, value, "PriorityId");
                }
            }
        }

        /// <summary>
        /// Rank follows the same nullable-double rules as LineNo, so a NaN assignment always passes
        /// the check.
        /// </summary>
        [Column(Storage = "_rank")]
        public double? Rank
        {
            get { return this._rank; }
            set
            {
                if (this._rank != value)
                {
                    this.SetProperty(ref this._rank, value, "Rank");
                }
            }
        }

        [Column(Storage = "_routeId")]
        public string RouteId
        {
            get { return this._routeId; }
            set
            {
                if (this._routeId != value)
                {
                    this.SetProperty(ref this._routeId, value, "RouteId");
                }
            }
        }

        /// <summary>
        /// SeqNo carries no Mandatory flag, yet it can never be null because its type is a plain
        /// double.
        /// </summary>
        [Column(Storage = "_seqNo")]
        public double SeqNo
        {
            get { return this._seqNo; }
            set
            {
                // Plain double comparison: assigning 0 over the initial 0 does nothing, and
                // assigning 0.0 over -0.0 also does nothing, because the two compare equal.
                if (this._seqNo != value)
                {
                    this.SetProperty(ref this._seqNo, value, "SeqNo");
                }
            }
        }

        [Column(Storage = "_showEnd")]
        public FndBoolean? ShowEnd
        {
            get { return this._showEnd; }
            set
            {
                if (this._showEnd != value)
                {
                    this.SetProperty(ref this._showEnd, value, "ShowEnd");
                }
            }
        }

        [Column(Storage = "_showIntro")]
        public FndBoolean? ShowIntro
        {
            get { return this._showIntro; }
            set
            {
                if (this._showIntro != value)
                {
                    this.SetProperty(ref this._showIntro, value, "ShowIntro");
                }
            }
        }

        /// <summary>
        /// SurveyId is marked mandatory and is the last column of the unique index.
        /// </summary>
        [Column(Storage = "_surveyId", Mandatory = true)]
        public string SurveyId
        {
            get { return this._surveyId; }
            set
            {
                if (this._surveyId != value)
                {
                    this.SetProperty(ref this._surveyId, value, "SurveyId");
                }
            }
        }

        [Column(Storage = "_tempSave")]
        public FndBoolean? TempSave
        {
            get { return this._tempSave; }
            set
            {
                if (this._tempSave != value)
                {
                    this.SetProperty(ref this._tempSave, value, "TempSave");
                }
            }
        }

        [Column(Storage = "_woContract")]
        public string WoContract
        {
            get { return this._woContract; }
            set
            {
                if (this._woContract != value)
                {
                    this.SetProperty(ref this._woContract, value, "WoContract");
                }
            }
        }

        [Column(Storage = "_workTypeId")]
        public string WorkTypeId
        {
            get { return this._workTypeId; }
            set
            {
                // Like every setter in the class, this one only forwards a value that differs from
                // the field, so repeated identical assignments cost nothing.
                if (this._workTypeId != value)
                {
                    this.SetProperty(ref this._workTypeId, value, "WorkTypeId");
                }
            }
        }

        #endregion
    }
}
