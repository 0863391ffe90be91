/*
 * Stores one service contract as a row class. Each public property reads a private field. On
 * write, the property passes that field, the new value and its own name to the inherited
 * SetProperty, but only when the value differs from what is stored. The Table and Index attributes
 * on the class and the Column attribute on each property describe how the row maps to storage.
 * ContractId is the only column marked Mandatory and the sole column of a unique index. No
 * property reads or updates another, so whoever sets related values keeps them consistent: the
 * several dates, the two interval pairs and the two state fields.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	using System;
	using WelriVio.Data;
	using WelriVio.Database;
	using WelriVio.Utility;

	/// <summary>
	/// Provides a local data representation of business objects originated from the OWNER ScServiceContract.
	/// </summary>
    [Table]
    [Index( Name = "ix_sc_service_contract", Unique = true, Columns = "ContractId" )]
	public class ScServiceContractRow : RowBase
	{
        #region Construction

        /// <summary>
        /// Adds nothing to the base constructor, so every field starts at its default. For every
        /// property in this class that default is null, and the getters return it until a setter
        /// runs.
        /// </summary>
        public ScServiceContractRow()
            : base()
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Storage repeats the name of the private field that the getter and setter below read and
        /// write. Keep the two names in step if either is renamed.
        /// </summary>
        [Column( Storage = "_authorizeCode" )]
        public string AuthorizeCode
        {
            get { return _authorizeCode; }
            set
            {
                // Assigning the current value returns here without calling SetProperty. Strings
                // compare by content, so an equal text in a different instance is also skipped.
                // For nullable values, null against null counts as unchanged and null against a
                // value counts as a change.
                if (_authorizeCode != value)
                {
                    // The third argument is a literal string, not a name the compiler checks, so
                    // it has to be edited by hand if the property is renamed. Every setter in this
                    // class passes its own property name this way.
                    SetProperty( ref _authorizeCode, value, "AuthorizeCode" );
                }
            }
        }

        /// <summary>
        /// Nullable, so a row can hold no value here, which is distinct from any FndBoolean member.
        /// Null over null is skipped by the setter.
        /// </summary>
        [Column( Storage = "_batchInvoice" )]
        public FndBoolean? BatchInvoice
        {
            get { return _batchInvoice; }
            set
            {
                if (_batchInvoice != value)
                {
                    SetProperty( ref _batchInvoice, value, "BatchInvoice" );
                }
            }
        }

        [Column( Storage = "_company" )]
        public string Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    SetProperty( ref _company, value, "Company" );
                }
            }
        }

        [Column( Storage = "_conKeyValue" )]
        public string ConKeyValue
        {
            get { return _conKeyValue; }
            set
            {
                if (_conKeyValue != value)
                {
                    SetProperty( ref _conKeyValue, value, "ConKeyValue" );
                }
            }
        }

        [Column( Storage = "_contract" )]
        public string Contract
        {
            get { return _contract; }
            set
            {
                if (_contract != value)
                {
                    SetProperty( ref _contract, value, "Contract" );
                }
            }
        }

        /// <summary>
        /// The only column marked Mandatory and the single column of the class's unique index. The
        /// setter itself accepts null or empty text like any other value.
        /// </summary>
        [Column( Storage = "_contractId", Mandatory = true )]
        public string ContractId
        {
            get { return _contractId; }
            set
            {
                if (_contractId != value)
                {
                    SetProperty( ref _contractId, value, "ContractId" );
                }
            }
        }

        [Column( Storage = "_contractManager" )]
        public string ContractManager
        {
            get { return _contractManager; }
            set
            {
                if (_contractManager != value)
                {
                    SetProperty( ref _contractManager, value, "ContractManager" );
                }
            }
        }

        [Column( Storage = "_contractName" )]
        public string ContractName
        {
            get { return _contractName; }
            set
            {
                if (_contractName != value)
                {
                    SetProperty( ref _contractName, value, "ContractName" );
                }
            }
        }

        [Column( Storage = "_contractType" )]
        public string ContractType
        {
            get { return _contractType; }
            set
            {
                if (_contractType != value)
                {
                    SetProperty( ref _contractType, value, "ContractType" );
                }
            }
        }

        /// <summary>
        /// Stored exactly as given; the setter neither defaults it to the current time nor changes
        /// its Kind.
        /// </summary>
        [Column( Storage = "_created" )]
        public DateTime? Created
        {
            get { return _created; }
            set
            {
                if (_created != value)
                {
                    SetProperty( ref _created, value, "Created" );
                }
            }
        }

        [Column( Storage = "_currencyCode" )]
        public string CurrencyCode
        {
            get { return _currencyCode; }
            set
            {
                if (_currencyCode != value)
                {
                    SetProperty( ref _currencyCode, value, "CurrencyCode" );
                }
            }
        }

        [Column( Storage = "_customerId" )]
        public string CustomerId
        {
            get { return _customerId; }
            set
            {
                if (_customerId != value)
                {
                    SetProperty( ref _customerId, value, "CustomerId" );
                }
            }
        }

        [Column( Storage = "_docAddId" )]
        public string DocAddId
        {
            get { return _docAddId; }
            set
            {
                if (_docAddId != value)
                {
                    SetProperty( ref _docAddId, value, "DocAddId" );
                }
            }
        }

        /// <summary>
        /// Nothing here orders StartDate, EndDate, FromDate, ExpiryDate or FirstRevaluationDate
        /// against one another. Each setter accepts any DateTime or null on its own.
        /// </summary>
        [Column( Storage = "_endDate" )]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate != value)
                {
                    SetProperty( ref _endDate, value, "EndDate" );
                }
            }
        }

        /// <summary>
        /// Writing here leaves OldExpiryDate untouched. A caller that needs the previous expiry
        /// must copy it into OldExpiryDate before assigning a new one.
        /// </summary>
        [Column( Storage = "_expiryDate" )]
        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                if (_expiryDate != value)
                {
                    SetProperty( ref _expiryDate, value, "ExpiryDate" );
                }
            }
        }

        [Column( Storage = "_firstRevaluationDate" )]
        public DateTime? FirstRevaluationDate
        {
            get { return _firstRevaluationDate; }
            set
            {
                if (_firstRevaluationDate != value)
                {
                    SetProperty( ref _firstRevaluationDate, value, "FirstRevaluationDate" );
                }
            }
        }

        [Column( Storage = "_fromDate" )]
        public DateTime? FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate != value)
                {
                    SetProperty( ref _fromDate, value, "FromDate" );
                }
            }
        }

        [Column( Storage = "_frozen" )]
        public FndBoolean? Frozen
        {
            get { return _frozen; }
            set
            {
                if (_frozen != value)
                {
                    SetProperty( ref _frozen, value, "Frozen" );
                }
            }
        }

        /// <summary>
        /// Stored apart from IntervalUnit, so a value such as 3 carries no unit unless IntervalUnit
        /// is also set.
        /// </summary>
        [Column( Storage = "_interval" )]
        public double? Interval
        {
            get { return _interval; }
            set
            {
                // When both sides hold numbers this is an ordinary floating-point comparison. NaN
                // never equals itself, so assigning NaN over NaN still reaches SetProperty, while
                // null over null is skipped.
                if (_interval != value)
                {
                    SetProperty( ref _interval, value, "Interval" );
                }
            }
        }

        /// <summary>
        /// Shares the ScIntervalUnit type with Unit, but the two are separate fields, and setting
        /// one does not touch the other.
        /// </summary>
        [Column( Storage = "_intervalUnit" )]
        public ScIntervalUnit? IntervalUnit
        {
            get { return _intervalUnit; }
            set
            {
                if (_intervalUnit != value)
                {
                    SetProperty( ref _intervalUnit, value, "IntervalUnit" );
                }
            }
        }

        [Column( Storage = "_invoiceRule" )]
        public ScInvoiceRule? InvoiceRule
        {
            get { return _invoiceRule; }
            set
            {
                if (_invoiceRule != value)
                {
                    SetProperty( ref _invoiceRule, value, "InvoiceRule" );
                }
            }
        }

        /// <summary>
        /// A nullable long kept beside the Notes text; neither setter reads or updates the other.
        /// </summary>
        [Column( Storage = "_noteId" )]
        public long? NoteId
        {
            get { return _noteId; }
            set
            {
                if (_noteId != value)
                {
                    SetProperty( ref _noteId, value, "NoteId" );
                }
            }
        }

        [Column( Storage = "_notes" )]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    SetProperty( ref _notes, value, "Notes" );
                }
            }
        }

        /// <summary>
        /// Kept as one string; nothing in this class splits it into separate events or relates it
        /// to Objstate.
        /// </summary>
        [Column( Storage = "_objevents" )]
        public string Objevents
        {
            get { return _objevents; }
            set
            {
                if (_objevents != value)
                {
                    SetProperty( ref _objevents, value, "Objevents" );
                }
            }
        }

        /// <summary>
        /// A typed state, held independently of the string State column. The setter does not check
        /// whether the new value may follow the current one.
        /// </summary>
        [Column( Storage = "_objstate" )]
        public ScServiceContractStates? Objstate
        {
            get { return _objstate; }
            set
            {
                if (_objstate != value)
                {
                    SetProperty( ref _objstate, value, "Objstate" );
                }
            }
        }

        /// <summary>
        /// Changes only when assigned directly; the ExpiryDate setter never writes it.
        /// </summary>
        [Column( Storage = "_oldExpiryDate" )]
        public DateTime? OldExpiryDate
        {
            get { return _oldExpiryDate; }
            set
            {
                if (_oldExpiryDate != value)
                {
                    SetProperty( ref _oldExpiryDate, value, "OldExpiryDate" );
                }
            }
        }

        [Column( Storage = "_periodicAllocation" )]
        public double? PeriodicAllocation
        {
            get { return _periodicAllocation; }
            set
            {
                if (_periodicAllocation != value)
                {
                    SetProperty( ref _periodicAllocation, value, "PeriodicAllocation" );
                }
            }
        }

        /// <summary>
        /// Held as a double? rather than an integer type, so the change test in its setter compares
        /// floating-point values.
        /// </summary>
        [Column( Storage = "_preAccountingId" )]
        public double? PreAccountingId
        {
            get { return _preAccountingId; }
            set
            {
                if (_preAccountingId != value)
                {
                    SetProperty( ref _preAccountingId, value, "PreAccountingId" );
                }
            }
        }

        [Column( Storage = "_revaluationType" )]
        public string RevaluationType
        {
            get { return _revaluationType; }
            set
            {
                if (_revaluationType != value)
                {
                    SetProperty( ref _revaluationType, value, "RevaluationType" );
                }
            }
        }

        [Column( Storage = "_startDate" )]
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate != value)
                {
                    SetProperty( ref _startDate, value, "StartDate" );
                }
            }
        }

        /// <summary>
        /// A plain string, separate from Objstate; assigning it leaves Objstate as it was, and the
        /// reverse holds too.
        /// </summary>
        [Column( Storage = "_state" )]
        public string State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    SetProperty( ref _state, value, "State" );
                }
            }
        }

        /// <summary>
        /// Paired with UnitLength as Interval is with IntervalUnit. For example, setting Unit while
        /// UnitLength stays null leaves the length absent.
        /// </summary>
        [Column( Storage = "_unit" )]
        public ScIntervalUnit? Unit
        {
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    SetProperty( ref _unit, value, "Unit" );
                }
            }
        }

        /// <summary>
        /// No range is checked: zero, negative values and null are all stored as given.
        /// </summary>
        [Column( Storage = "_unitLength" )]
        public double? UnitLength
        {
            get { return _unitLength; }
            set
            {
                if (_unitLength != value)
                {
                    SetProperty( ref _unitLength, value, "UnitLength" );
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Backing fields named by each Column's Storage value. All start null and change only
        /// through the setters above.
        /// </summary>
        private string _authorizeCode;
        private FndBoolean? _batchInvoice;
        private string _company;
        private string _conKeyValue;
        private string _contract;
        private string _contractId;
        private string _contractManager;
        private string _contractName;
        private string _contractType;
        private DateTime? _created;
        private string _currencyCode;
        private string _customerId;
        private string _docAddId;
        private DateTime? _endDate;
        private DateTime? _expiryDate;
        private DateTime? _firstRevaluationDate;
        private DateTime? _fromDate;
        private FndBoolean? _frozen;
        private double? _interval;
        private ScIntervalUnit? _intervalUnit;
        private ScInvoiceRule? _invoiceRule;
        private long? _noteId;
        private string _notes;
        private string _objevents;
        private ScServiceContractStates? _objstate;
        private DateTime? _oldExpiryDate;
        private double? _periodicAllocation;
        private double? _preAccountingId;
        private string _revaluationType;
        private DateTime? _startDate;
        private string _state;
        private ScIntervalUnit? _unit;
        private double? _unitLength;
        #endregion
    }
}
