/*
 * Maps one PM action record to a table row derived from RowBase, with 57 private fields each
 * exposed through one property. The Column attribute on each property ties it by Storage name to
 * its field. Every getter returns its field, and every setter calls SetProperty only when the new
 * value differs, passing the field by reference, the value and the property's name. PmNo and
 * PmRevision together form a unique index, and PmRevision is the only column marked Mandatory.
 * Columns hold strings, doubles, dates, nullable Int64 and nullable enums, and all of them except
 * PmNo start as null.
 */
using System;
using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
    #region Rows

    /// <summary>
    /// The index is unique over PmNo and PmRevision. Rows with PmNo 10 and revisions "1" and "2"
    /// can both exist, but a second row with PmNo 10 and revision "1" cannot.
    /// </summary>
    [Table]
    [Index(Name="ix_pm_action", Columns="PmNo, PmRevision", Unique=true)]
    public class PmActionRow:RowBase
    {
        /// <summary>
        /// Each field is named in the Storage string of its property's Column attribute. A field
        /// renamed without that string being updated loses its column mapping.
        /// </summary>
        private String _actionCodeId;
        private String _actionDescr;
        private String _adjustments;
        private String _agreementId;
        private String _alternateDesignation;
        private String _calendarId;
        private String _callCode;
        /// <summary>
        /// The Double? fields (CallInterval, NoteId, PlanHrs, PlanMen, PmOrderNo, RevNo, StartCall)
        /// are compared exactly in their setters. For example, 0.1 + 0.2 does not equal 0.3, so
        /// assigning one over the other calls SetProperty.
        /// </summary>
        private Double? _callInterval;
        private String _company;
        private String _connections;
        private String _contract;
        private String _contractId;
        private String _criteria;
        private String _currencyCode;
        private String _customerNo;
        /// <summary>
        /// The DateTime? fields (DateValue, LastChanged, LatestPm, StartDate, ValidFrom, ValidTo)
        /// stay null until assigned. Their setters compare by ticks only.
        /// </summary>
        private DateTime? _dateValue;
        private String _instruction;
        private String _interval;
        private DateTime? _lastChanged;
        private DateTime? _latestPm;
        /// <summary>
        /// Unlike the non-nullable LineNo key part of the transport task line row, this field is
        /// nullable. It is not part of this table's unique index.
        /// </summary>
        private Int64? _lineNo;
        private String _materials;
        private String _mchCode;
        private String _mchCodeContract;
        private String _mchName;
        private String _note;
        private Double? _noteId;
        private String _objevents;
        /// <summary>
        /// The five enum-typed fields are nullable, so null means no value has been assigned. Null
        /// is distinct from whichever enum member has the underlying value 0.
        /// </summary>
        private PmActionStates? _objstate;
        private String _opStatusId;
        private String _orgCode;
        private String _orgContract;
        private Double? _planHrs;
        private Double? _planMen;
        private PmGenerateable? _pmGenerateable;
        private PmIntervalUnit? _pmIntervalUnit;
        /// <summary>
        /// This is the only non-nullable field in the class, so a freshly constructed row reads
        /// PmNo 0 rather than null until it is assigned.
        /// </summary>
        private Int64 _pmNo;
        private String _pmNoKeyValue;
        private Double? _pmOrderNo;
        private PmPerformedDateBased? _pmPerformedDateBased;
        /// <summary>
        /// This string part of the unique key starts out as null. PmNo and PmRevision must both be
        /// set before the row has a meaningful key.
        /// </summary>
        private String _pmRevision;
        private PmStartUnit? _pmStartUnit;
        private String _priorityDesc;
        private String _priorityId;
        private Double? _revNo;
        private String _rounddefId;
        private String _signature;
        private Double? _startCall;
        private DateTime? _startDate;
        private String _startValue;
        private String _state;
        private String _testPointId;
        private String _testnumber;
        private DateTime? _validFrom;
        private DateTime? _validTo;
        private String _vendorNo;
        private String _workTypeId;

        /// <summary>
        /// Assigns nothing, so every field keeps its default and SetProperty is not called during
        /// construction.
        /// </summary>
        public PmActionRow()
        {
        }

        [Column(Storage="_actionCodeId")]
        public String ActionCodeId
        {
            get 
            {
                return _actionCodeId; 
            }
            set
            {
                // String != compares ordinally and case-sensitively. "ABC" over "abc" calls
                // SetProperty, "" over null also calls it, and assigning an identical string does
                // not.
                if (_actionCodeId != value)
                {
                    this.SetProperty(ref _actionCodeId,  value, "ActionCodeId");
                }
            }        
        }   
        [Column(Storage="_actionDescr")]
        public String ActionDescr
        {
            get 
            {
                return _actionDescr; 
            }
            set
            {
                if (_actionDescr != value)
                {
                    this.SetProperty(ref _actionDescr,  value, "ActionDescr");
                }
            }        
        }   
        [Column(Storage="_adjustments")]
        public String Adjustments
        {
            get 
            {
                return _adjustments; 
            }
            set
            {
                if (_adjustments != value)
                {
                    this.SetProperty(ref _adjustments,  value, "Adjustments");
                }
            }        
        }   
        [Column(Storage="_agreementId")]
        public String AgreementId
        {
            get 
            {
                return _agreementId; 
            }
            set
            {
                if (_agreementId != value)
                {
                    this.SetProperty(ref _agreementId,  value, "AgreementId");
                }
            }        
        }   
        [Column(Storage="_alternateDesignation")]
        public String AlternateDesignation
        {
            get 
            {
                return _alternateDesignation; 
            }
            set
            {
                if (_alternateDesignation != value)
                {
                    this.SetProperty(ref _alternateDesignation,  value, "AlternateDesignation");
                }
            }        
        }   
        [Column(Storage="_calendarId")]
        public String CalendarId
        {
            get 
            {
                return _calendarId; 
            }
            set
            {
                if (_calendarId != value)
                {
                    this.SetProperty(ref _calendarId,  value, "CalendarId");
                }
            }        
        }   
        [Column(Storage="_callCode")]
        public String CallCode
        {
            get 
            {
                return _callCode; 
            }
            set
            {
                if (_callCode != value)
                {
                    this.SetProperty(ref _callCode,  value, "CallCode");
                }
            }        
        }   
        [Column(Storage="_callInterval")]
        public Double? CallInterval
        {
            get 
            {
                return _callInterval; 
            }
            set
            {
                // Lifted != on Double? is true whenever either side is NaN. Assigning double.NaN
                // over a NaN field therefore reaches SetProperty every time, while assigning null
                // over null is skipped.
                if (_callInterval != value)
                {
                    this.SetProperty(ref _callInterval,  value, "CallInterval");
                }
            }        
        }   
        [Column(Storage="_company")]
        public String Company
        {
            get 
            {
                return _company; 
            }
            set
            {
                if (_company != value)
                {
                    this.SetProperty(ref _company,  value, "Company");
                }
            }        
        }   
        [Column(Storage="_connections")]
        public String Connections
        {
            get 
            {
                return _connections; 
            }
            set
            {
                if (_connections != value)
                {
                    this.SetProperty(ref _connections,  value, "Connections");
                }
            }        
        }   
        [Column(Storage="_contract")]
        public String Contract
        {
            get 
            {
                return _contract; 
            }
            set
            {
                if (_contract != value)
                {
                    this.SetProperty(ref _contract,  value, "Contract");
                }
            }        
        }   
        [Column(Storage="_contractId")]
        public String ContractId
        {
            get 
            {
                return _contractId; 
            }
            set
            {
                if (_contractId != value)
                {
                    this.SetProperty(ref _contractId,  value, "ContractId");
                }
            }        
        }   
        [Column(Storage="_criteria")]
        public String Criteria
        {
            get 
            {
                return _criteria; 
            }
            set
            {
                if (_criteria != value)
                {
                    this.SetProperty(ref _criteria,  value, "Criteria");
                }
            }        
        }   
        [Column(Storage="_currencyCode")]
        public String CurrencyCode
        {
            get 
            {
                return _currencyCode; 
            }
            set
            {
                if (_currencyCode != value)
                {
                    this.SetProperty(ref _currencyCode,  value, "CurrencyCode");
                }
            }        
        }   
        [Column(Storage="_customerNo")]
        public String CustomerNo
        {
            get 
            {
                return _customerNo; 
            }
            set
            {
                if (_customerNo != value)
                {
                    this.SetProperty(ref _customerNo,  value, "CustomerNo");
                }
            }        
        }   
        [Column(Storage="_dateValue")]
        public DateTime? DateValue
        {
            get 
            {
                return _dateValue; 
            }
            set
            {
                // DateTime equality compares ticks and ignores Kind. A value that differs only in
                // Kind, local versus UTC with the same ticks, is treated as unchanged and does not
                // reach SetProperty.
                if (_dateValue != value)
                {
                    this.SetProperty(ref _dateValue,  value, "DateValue");
                }
            }        
        }   
        [Column(Storage="_instruction")]
        public String Instruction
        {
            get 
            {
                return _instruction; 
            }
            set
            {
                if (_instruction != value)
                {
                    this.SetProperty(ref _instruction,  value, "Instruction");
                }
            }        
        }   
        [Column(Storage="_interval")]
        public String Interval
        {
            get 
            {
                return _interval; 
            }
            set
            {
                if (_interval != value)
                {
                    this.SetProperty(ref _interval,  value, "Interval");
                }
            }        
        }   
        [Column(Storage="_lastChanged")]
        public DateTime? LastChanged
        {
            get 
            {
                return _lastChanged; 
            }
            set
            {
                if (_lastChanged != value)
                {
                    this.SetProperty(ref _lastChanged,  value, "LastChanged");
                }
            }        
        }   
        [Column(Storage="_latestPm")]
        public DateTime? LatestPm
        {
            get 
            {
                return _latestPm; 
            }
            set
            {
                if (_latestPm != value)
                {
                    this.SetProperty(ref _latestPm,  value, "LatestPm");
                }
            }        
        }   
        [Column(Storage="_lineNo")]
        public Int64? LineNo
        {
            get 
            {
                return _lineNo; 
            }
            set
            {
                // Lifted Int64? comparison applies here. Null to 3 and 3 to null both call
                // SetProperty, while 3 over 3 is skipped.
                if (_lineNo != value)
                {
                    this.SetProperty(ref _lineNo,  value, "LineNo");
                }
            }        
        }   
        [Column(Storage="_materials")]
        public String Materials
        {
            get 
            {
                return _materials; 
            }
            set
            {
                if (_materials != value)
                {
                    this.SetProperty(ref _materials,  value, "Materials");
                }
            }        
        }   
        [Column(Storage="_mchCode")]
        public String MchCode
        {
            get 
            {
                return _mchCode; 
            }
            set
            {
                if (_mchCode != value)
                {
                    this.SetProperty(ref _mchCode,  value, "MchCode");
                }
            }        
        }   
        [Column(Storage="_mchCodeContract")]
        public String MchCodeContract
        {
            get 
            {
                return _mchCodeContract; 
            }
            set
            {
                if (_mchCodeContract != value)
                {
                    this.SetProperty(ref _mchCodeContract,  value, "MchCodeContract");
                }
            }        
        }   
        [Column(Storage="_mchName")]
        public String MchName
        {
            get 
            {
                return _mchName; 
            }
            set
            {
                if (_mchName != value)
                {
                    this.SetProperty(ref _mchName,  value, "MchName");
                }
            }        
        }   
        [Column(Storage="_note")]
        public String Note
        {
            get 
            {
                return _note; 
            }
            set
            {
                if (_note != value)
                {
                    this.SetProperty(ref _note,  value, "Note");
                }
            }        
        }   
        [Column(Storage="_noteId")]
        public Double? NoteId
        {
            get 
            {
                return _noteId; 
            }
            set
            {
                if (_noteId != value)
                {
                    this.SetProperty(ref _noteId,  value, "NoteId");
                }
            }        
        }   
        [Column(Storage="_objevents")]
        public String Objevents
        {
            get 
            {
                return _objevents; 
            }
            set
            {
                if (_objevents != value)
                {
                    this.SetProperty(ref _objevents,  value, "Objevents");
                }
            }        
        }   
        [Column(Storage="_objstate")]
        public PmActionStates? Objstate
        {
            get 
            {
                return _objstate; 
            }
            set
            {
                // Nullable enum comparison uses the underlying value. Assigning the same member
                // again is skipped, while clearing a set state to null calls SetProperty.
                if (_objstate != value)
                {
                    this.SetProperty(ref _objstate,  value, "Objstate");
                }
            }        
        }   
        [Column(Storage="_opStatusId")]
        public String OpStatusId
        {
            get 
            {
                return _opStatusId; 
            }
            set
            {
                if (_opStatusId != value)
                {
                    this.SetProperty(ref _opStatusId,  value, "OpStatusId");
                }
            }        
        }   
        [Column(Storage="_orgCode")]
        public String OrgCode
        {
            get 
            {
                return _orgCode; 
            }
            set
            {
                if (_orgCode != value)
                {
                    this.SetProperty(ref _orgCode,  value, "OrgCode");
                }
            }        
        }   
        [Column(Storage="_orgContract")]
        public String OrgContract
        {
            get 
            {
                return _orgContract; 
            }
            set
            {
                if (_orgContract != value)
                {
                    this.SetProperty(ref _orgContract,  value, "OrgContract");
                }
            }        
        }   
        [Column(Storage="_planHrs")]
        public Double? PlanHrs
        {
            get 
            {
                return _planHrs; 
            }
            set
            {
                if (_planHrs != value)
                {
                    this.SetProperty(ref _planHrs,  value, "PlanHrs");
                }
            }        
        }   
        [Column(Storage="_planMen")]
        public Double? PlanMen
        {
            get 
            {
                return _planMen; 
            }
            set
            {
                if (_planMen != value)
                {
                    this.SetProperty(ref _planMen,  value, "PlanMen");
                }
            }        
        }   
        [Column(Storage="_pmGenerateable")]
        public PmGenerateable? PmGenerateable
        {
            get 
            {
                return _pmGenerateable; 
            }
            set
            {
                // As with Objstate, null and the enum's members are distinct, so clearing
                // PmGenerateable to null counts as a change.
                if (_pmGenerateable != value)
                {
                    this.SetProperty(ref _pmGenerateable,  value, "PmGenerateable");
                }
            }        
        }   
        [Column(Storage="_pmIntervalUnit")]
        public PmIntervalUnit? PmIntervalUnit
        {
            get 
            {
                return _pmIntervalUnit; 
            }
            set
            {
                if (_pmIntervalUnit != value)
                {
                    this.SetProperty(ref _pmIntervalUnit,  value, "PmIntervalUnit");
                }
            }        
        }   
        [Column(Storage="_pmNo")]
        public Int64 PmNo
        {
            get 
            {
                return _pmNo; 
            }
            set
            {
                // PmNo is a unique-key part. Changing it gives the row a different key, and
                // assigning the number it already holds, including 0 on a new row, does nothing.
                if (_pmNo != value)
                {
                    this.SetProperty(ref _pmNo,  value, "PmNo");
                }
            }        
        }   
        /// <summary>
        /// PmNoKeyValue is a separate string column. Assigning PmNo does not update it, and it is
        /// not part of the unique index.
        /// </summary>
        [Column(Storage="_pmNoKeyValue")]
        public String PmNoKeyValue
        {
            get 
            {
                return _pmNoKeyValue; 
            }
            set
            {
                if (_pmNoKeyValue != value)
                {
                    this.SetProperty(ref _pmNoKeyValue,  value, "PmNoKeyValue");
                }
            }        
        }   
        [Column(Storage="_pmOrderNo")]
        public Double? PmOrderNo
        {
            get 
            {
                return _pmOrderNo; 
            }
            set
            {
                if (_pmOrderNo != value)
                {
                    this.SetProperty(ref _pmOrderNo,  value, "PmOrderNo");
                }
            }        
        }   
        [Column(Storage="_pmPerformedDateBased")]
        public PmPerformedDateBased? PmPerformedDateBased
        {
            get 
            {
                return _pmPerformedDateBased; 
            }
            set
            {
                if (_pmPerformedDateBased != value)
                {
                    this.SetProperty(ref _pmPerformedDateBased,  value, "PmPerformedDateBased");
                }
            }        
        }   
        /// <summary>
        /// This is the only column in the class marked Mandatory. It is the string half of the
        /// unique key alongside PmNo.
        /// </summary>
        [Column(Storage="_pmRevision", Mandatory=true)]
        public String PmRevision
        {
            get 
            {
                return _pmRevision; 
            }
            set
            {
                if (_pmRevision != value)
                {
                    this.SetProperty(ref _pmRevision,  value, "PmRevision");
                }
            }        
        }   
        [Column(Storage="_pmStartUnit")]
        public PmStartUnit? PmStartUnit
        {
            get 
            {
                return _pmStartUnit; 
            }
            set
            {
                if (_pmStartUnit != value)
                {
                    this.SetProperty(ref _pmStartUnit,  value, "PmStartUnit");
                }
            }        
        }   
        [Column(Storage="_priorityDesc")]
        public String PriorityDesc
        {
            get 
            {
                return _priorityDesc; 
            }
            set
            {
                if (_priorityDesc != value)
                {
                    this.SetProperty(ref _priorityDesc,  value, "PriorityDesc");
                }
            }        
        }   
        [Column(Storage="_priorityId")]
        public String PriorityId
        {
            get 
            {
                return _priorityId; 
            }
            set
            {
                if (_priorityId != value)
                {
                    this.SetProperty(ref _priorityId,  value, "PriorityId");
                }
            }        
        }   
        /// <summary>
        /// RevNo is a separate Double? column. Setting it does not change PmRevision, which is the
        /// field in the unique key.
        /// </summary>
        [Column(Storage="_revNo")]
        public Double? RevNo
        {
            get 
            {
                return _revNo; 
            }
            set
            {
                if (_revNo != value)
                {
                    this.SetProperty(ref _revNo,  value, "RevNo");
                }
            }        
        }   
        [Column(Storage="_rounddefId")]
        public String RounddefId
        {
            get 
            {
                return _rounddefId; 
            }
            set
            {
                if (_rounddefId != value)
                {
                    this.SetProperty(ref _rounddefId,  value, "RounddefId");
                }
            }        
        }   
        [Column(Storage="_signature")]
        public String Signature
        {
            get 
            {
                return _signature; 
            }
            set
            {
                if (_signature != value)
                {
                    this.SetProperty(ref _signature,  value, "Signature");
                }
            }        
        }   
        [Column(Storage="_startCall")]
        public Double? StartCall
        {
            get 
            {
                return _startCall; 
            }
            set
            {
                if (_startCall != value)
                {
                    this.SetProperty(ref _startCall,  value, "StartCall");
                }
            }        
        }   
        [Column(Storage="_startDate")]
        public DateTime? StartDate
        {
            get 
            {
                return _startDate; 
            }
            set
            {
                if (_startDate != value)
                {
                    this.SetProperty(ref _startDate,  value, "StartDate");
                }
            }        
        }   
        [Column(Storage="_startValue")]
        public String StartValue
        {
            get 
            {
                return _startValue; 
            }
            set
            {
                if (_startValue != value)
                {
                    this.SetProperty(ref _startValue,  value, "StartValue");
                }
            }        
        }   
        /// <summary>
        /// State is a plain string column kept separately from the enum-typed Objstate. Setting
        /// either one leaves the other untouched.
        /// </summary>
        [Column(Storage="_state")]
        public String State
        {
            get 
            {
                return _state; 
            }
            set
            {
                if (_state != value)
                {
                    this.SetProperty(ref _state,  value, "State");
                }
            }        
        }   
        [Column(Storage="_testPointId")]
        public String TestPointId
        {
            get 
            {
                return _testPointId; 
            }
            set
            {
                if (_testPointId != value)
                {
                    this.SetProperty(ref _testPointId,  value, "TestPointId");
                }
            }        
        }   
        [Column(Storage="_testnumber")]
        public String Testnumber
        {
            get 
            {
                return _testnumber; 
            }
            set
            {
                if (_testnumber != value)
                {
                    this.SetProperty(ref _testnumber,  value, "Testnumber");
                }
            }        
        }   
        /// <summary>
        /// Each setter looks only at its own field, so ValidFrom and ValidTo can be assigned in
        /// either order. Neither setter reads the other date.
        /// </summary>
        [Column(Storage="_validFrom")]
        public DateTime? ValidFrom
        {
            get 
            {
                return _validFrom; 
            }
            set
            {
                if (_validFrom != value)
                {
                    this.SetProperty(ref _validFrom,  value, "ValidFrom");
                }
            }        
        }   
        [Column(Storage="_validTo")]
        public DateTime? ValidTo
        {
            get 
            {
                return _validTo; 
            }
            set
            {
                if (_validTo != value)
                {
                    this.SetProperty(ref _validTo,  value, "ValidTo");
                }
            }        
        }   
        [Column(Storage="_vendorNo")]
        public String VendorNo
        {
            get 
            {
                return _vendorNo; 
            }
            set
            {
                if (_vendorNo != value)
                {
                    this.SetProperty(ref _vendorNo,  value, "VendorNo");
                }
            }        
        }   
        /// <summary>
        /// The name string passed to SetProperty matches the property it sits in. Keep the two in
        /// step if the property is renamed, as in every other setter here.
        /// </summary>
        [Column(Storage="_workTypeId")]
        public String WorkTypeId
        {
            get 
            {
                return _workTypeId; 
            }
            set
            {
                if (_workTypeId != value)
                {
                    this.SetProperty(ref _workTypeId,  value, "WorkTypeId");
                }
            }        
        }   
        
    }

    #endregion
    #region Sums

    #endregion
    #region Ordering

    #endregion

}
