/*
 * Holds one JtTask record in memory as a row object. Each column is a private field exposed
 * through a property whose setter compares the incoming value with the stored one. Only when they
 * differ does it pass the field by reference, with the property's name as a literal string, to
 * SetProperty inherited from RowBase. Getters return the fields unchanged, with no defaults or
 * conversion. Two computed properties sit on top of the columns: HasLatLng reports whether both
 * coordinates are set, and TaskSeqDisplay shows TaskSeq once it is positive and MobileTaskId
 * otherwise. The class attributes declare the table and a unique index named ix_jt_task over the
 * TaskSeq column.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// Row definition for table JtTask
   /// </summary>
   [Table,
   Index(Name = "ix_jt_task", Columns = "TaskSeq", Unique = true)]
   public class JtTaskRow : RowBase, IGeoLocation
   {
      //  Properties
      // ***************
      #region Properties

      #region public bool HasLatLng
      /// <summary>
      /// Verifies if the row has Latitude and Longitude values
      /// </summary>
      public bool HasLatLng
      {
         // Computed on each read from the Latitude and Longitude fields, with no column attribute
         // and no cached value, so it always reflects whatever the two fields hold at the moment
         // of the call.
         get
         {
            // Both values must be non-null. Latitude 51.5 with Longitude null gives false, while
            // 0.0 with 0.0 gives true, because zero is a value and only null counts as missing. A
            // NaN coordinate also counts as present, since HasValue checks only for null.
            return Latitude.HasValue && Longitude.HasValue;
         }
      }
      #endregion

      #region public string TaskSeqDisplay
      /// <summary>
      /// Display value used when task has not yet been synchronized
      /// </summary>
      public string TaskSeqDisplay
      {
         // Has no backing field of its own; it is rebuilt from TaskSeq and MobileTaskId on every
         // read, so it changes as soon as either of those fields changes.
         get
         {
            // Zero and negative sequences both take this branch. A row with TaskSeq 0 and
            // MobileTaskId "M7" shows "M7". If MobileTaskId is still null, the result is null as
            // well, so display code must handle a null string.
            if(TaskSeq <= 0)
               return MobileTaskId;

            // Reached only for positive values, so the default format yields plain digits with no
            // sign and no group separators: TaskSeq 1042 shows "1042" on any device locale.
            return TaskSeq.ToString();
         }
      }
      #endregion

      #endregion

      //  Attributes
      // ***************
      #region Attributes

      #region public string ActionTaken
      private string _actionTaken;

      /// <summary>
      /// AttType: Flex.  Null value allowed.
      /// </summary>
      [Column(Storage = "_actionTaken")]
      public string ActionTaken
      {
         // Returns the stored field as is. A new row holds null here until something is assigned,
         // because reference-type fields default to null.
         get
         {
            // Reads hand back exactly the reference last stored, with no trimming or copying
            // applied in this getter.
            return _actionTaken;
         }
         set
         {
            // String != compares by ordinal value, not by reference. "abc" and "ABC" differ and
            // pass, a second "abc" is skipped, and null against "" counts as a change.
            if (_actionTaken != value)
            {
               // The setter assigns nothing itself. It hands the field by ref, together with the
               // literal name "ActionTaken", to the inherited SetProperty, which receives both the
               // storage location and the name of the changed property.
               SetProperty(ref _actionTaken, value, "ActionTaken");
            }
         }
      }
      #endregion

      #region public MaintConnectionType? ActualConnectionType
      /// <summary>
      /// Nullable enum field that starts as null, which stays distinct from
      /// default(MaintConnectionType), the enum's zero value.
      /// </summary>
      private MaintConnectionType? _actualConnectionType;

      /// <summary>
      /// AttType: MaintTaskConnectionType.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_actualConnectionType")]
      public MaintConnectionType? ActualConnectionType
      {
         get
         {
            // Returns null for a row that never received a connection type; callers reading .Value
            // without checking HasValue get an InvalidOperationException.
            return _actualConnectionType;
         }
         set
         {
            // Lifted != on nullable enums: null to null is skipped, null to any member passes, and
            // two members pass only when their underlying numbers differ.
            if (_actualConnectionType != value)
            {
               SetProperty(ref _actualConnectionType, value, "ActualConnectionType");
            }
         }
      }
      #endregion

      #region public DateTime? ActualFinish
      /// <summary>
      /// Nullable DateTime: null means no value at all, which is different from DateTime.MinValue,
      /// and the two compare as unequal in the guard below.
      /// </summary>
      private DateTime? _actualFinish;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_actualFinish")]
      public DateTime? ActualFinish
      {
         get
         {
            // Hands back the stored DateTime with its Kind unchanged; no conversion between local
            // and universal time happens in this class.
            return _actualFinish;
         }
         set
         {
            // DateTime equality compares ticks only and ignores Kind. Replacing 10:00 Local with
            // 10:00 Utc counts as no change, so SetProperty is not called and the previously
            // stored Kind stays in the field.
            if (_actualFinish != value)
            {
               SetProperty(ref _actualFinish, value, "ActualFinish");
            }
         }
      }
      #endregion

      #region public string ActualNonEquipObjDesc
      private string _actualNonEquipObjDesc;

      /// <summary>
      /// AttType: String (70).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualNonEquipObjDesc")]
      public string ActualNonEquipObjDesc
      {
         get
         {
            return _actualNonEquipObjDesc;
         }
         set
         {
            // No length check or trimming happens here. A 90-character string passes the guard
            // just like a 10-character one, so the size shown in the summary is not checked by
            // this setter.
            if (_actualNonEquipObjDesc != value)
            {
               SetProperty(ref _actualNonEquipObjDesc, value, "ActualNonEquipObjDesc");
            }
         }
      }
      #endregion

      #region public string ActualNonEquipObjId
      private string _actualNonEquipObjId;

      /// <summary>
      /// AttType: String (20).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualNonEquipObjId")]
      public string ActualNonEquipObjId
      {
         get
         {
            return _actualNonEquipObjId;
         }
         set
         {
            // Assigning the same string twice reaches SetProperty only the first time. The second
            // assignment stops at this comparison and nothing else happens.
            if (_actualNonEquipObjId != value)
            {
               SetProperty(ref _actualNonEquipObjId, value, "ActualNonEquipObjId");
            }
         }
      }
      #endregion

      #region public string ActualNonEquipObjSite
      private string _actualNonEquipObjSite;

      /// <summary>
      /// AttType: String (5).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualNonEquipObjSite")]
      public string ActualNonEquipObjSite
      {
         get
         {
            return _actualNonEquipObjSite;
         }
         set
         {
            if (_actualNonEquipObjSite != value)
            {
               // The name argument is a hand-written literal rather than nameof. Renaming the
               // property leaves "ActualNonEquipObjSite" unchanged here unless this string is
               // edited to match.
               SetProperty(ref _actualNonEquipObjSite, value, "ActualNonEquipObjSite");
            }
         }
      }
      #endregion

      #region public string ActualObjConnLuName
      private string _actualObjConnLuName;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualObjConnLuName")]
      public string ActualObjConnLuName
      {
         get
         {
            // No side effects and no fallback: reading before the row is filled returns null.
            return _actualObjConnLuName;
         }
         set
         {
            if (_actualObjConnLuName != value)
            {
               SetProperty(ref _actualObjConnLuName, value, "ActualObjConnLuName");
            }
         }
      }
      #endregion

      #region public string ActualObjConnRowkey
      private string _actualObjConnRowkey;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualObjConnRowkey")]
      public string ActualObjConnRowkey
      {
         get
         {
            return _actualObjConnRowkey;
         }
         set
         {
            // Whitespace is significant in the comparison. "K1" and "K1 " are different strings,
            // so the second assignment goes through to SetProperty.
            if (_actualObjConnRowkey != value)
            {
               SetProperty(ref _actualObjConnRowkey, value, "ActualObjConnRowkey");
            }
         }
      }
      #endregion

      #region public string ActualObjectId
      private string _actualObjectId;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualObjectId")]
      public string ActualObjectId
      {
         get
         {
            return _actualObjectId;
         }
         set
         {
            // The comparison never consults the current culture, so whether a change is detected
            // is the same on every device locale.
            if (_actualObjectId != value)
            {
               SetProperty(ref _actualObjectId, value, "ActualObjectId");
            }
         }
      }
      #endregion

      #region public string ActualObjectSite
      private string _actualObjectSite;

      /// <summary>
      /// AttType: String (5).  Null value allowed.
      /// </summary>
      [Column(Storage = "_actualObjectSite")]
      public string ActualObjectSite
      {
         get
         {
            return _actualObjectSite;
         }
         set
         {
            if (_actualObjectSite != value)
            {
               // Only real changes reach SetProperty, so whatever SetProperty does runs at most
               // once per actual change of this field, not once per assignment.
               SetProperty(ref _actualObjectSite, value, "ActualObjectSite");
            }
         }
      }
      #endregion

      #region public DateTime? ActualStart
      /// <summary>
      /// Nothing in this class compares ActualStart with ActualFinish. A start later than the
      /// finish is accepted by both setters.
      /// </summary>
      private DateTime? _actualStart;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_actualStart")]
      public DateTime? ActualStart
      {
         get
         {
            return _actualStart;
         }
         set
         {
            // Clearing a stored time back to null passes the guard, because a value against null
            // counts as different under lifted !=.
            if (_actualStart != value)
            {
               SetProperty(ref _actualStart, value, "ActualStart");
            }
         }
      }
      #endregion

      #region public FndBoolean? AllowMultipleVisits
      /// <summary>
      /// Three states: null, plus each FndBoolean member. Null is not any member, so readers have
      /// to handle it as a separate case.
      /// </summary>
      private FndBoolean? _allowMultipleVisits;

      /// <summary>
      /// AttType: FndBoolean.  Null value allowed.
      /// </summary>
      [Column(Storage = "_allowMultipleVisits")]
      public FndBoolean? AllowMultipleVisits
      {
         get
         {
            return _allowMultipleVisits;
         }
         set
         {
            // Null to null is skipped here. Switching between two members, or between null and a
            // member, always passes.
            if (_allowMultipleVisits != value)
            {
               SetProperty(ref _allowMultipleVisits, value, "AllowMultipleVisits");
            }
         }
      }
      #endregion

      #region public string AssignedWorker
      private string _assignedWorker;

      /// <summary>
      /// The user the task is assigned to.  Null value allowed.
      /// </summary>
      [Column(Storage = "_assignedWorker")]
      public string AssignedWorker
      {
         get
         {
            return _assignedWorker;
         }
         set
         {
            // Names are compared exactly, so a change only in letter case, such as "W1" to "w1",
            // counts as a new value and is forwarded.
            if (_assignedWorker != value)
            {
               SetProperty(ref _assignedWorker, value, "AssignedWorker");
            }
         }
      }
      #endregion

      #region public string AuthorizeCode
      private string _authorizeCode;

      /// <summary>
      /// AttType: PersonCode.  Null value allowed.
      /// </summary>
      [Column(Storage = "_authorizeCode")]
      public string AuthorizeCode
      {
         get
         {
            return _authorizeCode;
         }
         set
         {
            // Any string, including the empty string, passes through this check unchanged whenever
            // it differs from the stored value.
            if (_authorizeCode != value)
            {
               SetProperty(ref _authorizeCode, value, "AuthorizeCode");
            }
         }
      }
      #endregion

      #region public string CancelCause
      private string _cancelCause;

      /// <summary>
      /// AttType: MaintTaskCancelCause.  Null value allowed.
      /// </summary>
      [Column(Storage = "_cancelCause")]
      public string CancelCause
      {
         get
         {
            return _cancelCause;
         }
         set
         {
            // An empty string and null are different values here. Clearing with "" and clearing
            // with null therefore do not count as the same value in this comparison.
            if (_cancelCause != value)
            {
               SetProperty(ref _cancelCause, value, "CancelCause");
            }
         }
      }
      #endregion

      #region public string Company
      private string _company;

      /// <summary>
      /// AttType: String (20).  Null value allowed.
      /// </summary>
      [Column(Storage = "_company")]
      public string Company
      {
         get
         {
            return _company;
         }
         set
         {
            // Nothing trims or upper-cases the value before comparing, so leading or trailing
            // spaces make a different company value.
            if (_company != value)
            {
               SetProperty(ref _company, value, "Company");
            }
         }
      }
      #endregion

      #region public string Contact
      private string _contact;

      /// <summary>
      /// AttType: String (100).  Null value allowed.
      /// </summary>
      [Column(Storage = "_contact")]
      public string Contact
      {
         get
         {
            return _contact;
         }
         set
         {
            // Free text of any length is accepted. The size in the summary is not applied to what
            // is forwarded.
            if (_contact != value)
            {
               SetProperty(ref _contact, value, "Contact");
            }
         }
      }
      #endregion

      #region public string ContactPhoneNo
      private string _contactPhoneNo;

      /// <summary>
      /// AttType: PhoneNo.  Null value allowed.
      /// </summary>
      [Column(Storage = "_contactPhoneNo")]
      public string ContactPhoneNo
      {
         get
         {
            return _contactPhoneNo;
         }
         set
         {
            // Stored as a string, so no numeric parsing happens. Spaces, dashes or a leading '+'
            // are kept and take part in the comparison.
            if (_contactPhoneNo != value)
            {
               SetProperty(ref _contactPhoneNo, value, "ContactPhoneNo");
            }
         }
      }
      #endregion

      #region public string ContractId
      private string _contractId;

      /// <summary>
      /// AttType: Ins_Contract.  Null value allowed.
      /// </summary>
      [Column(Storage = "_contractId")]
      public string ContractId
      {
         get
         {
            return _contractId;
         }
         set
         {
            // Each setter touches only its own field. Assigning ContractId does not clear or
            // adjust any other column in the row.
            if (_contractId != value)
            {
               SetProperty(ref _contractId, value, "ContractId");
            }
         }
      }
      #endregion

      #region public string ContractorOwner
      private string _contractorOwner;

      /// <summary>
      /// AttType: CUSTOMER_ID.  Null value allowed.
      /// </summary>
      [Column(Storage = "_contractorOwner")]
      public string ContractorOwner
      {
         get
         {
            return _contractorOwner;
         }
         set
         {
            // Same guard-then-forward shape as the other string columns. Only a value differing
            // from the stored one is handed to SetProperty.
            if (_contractorOwner != value)
            {
               SetProperty(ref _contractorOwner, value, "ContractorOwner");
            }
         }
      }
      #endregion

      #region public string CreatedBy
      private string _createdBy;

      /// <summary>
      /// AttType: PersonCode.  Null value allowed.
      /// </summary>
      [Column(Storage = "_createdBy")]
      public string CreatedBy
      {
         get
         {
            return _createdBy;
         }
         set
         {
            // Compared exactly like the other person-code columns, so "A1" and "a1" are treated as
            // two different values.
            if (_createdBy != value)
            {
               SetProperty(ref _createdBy, value, "CreatedBy");
            }
         }
      }
      #endregion

      #region public DateTime? CreatedDate
      private DateTime? _createdDate;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_createdDate")]
      public DateTime? CreatedDate
      {
         get
         {
            return _createdDate;
         }
         set
         {
            // Times that differ only below a millisecond still differ in ticks and pass the guard,
            // because DateTime comparison works at the 100-nanosecond tick.
            if (_createdDate != value)
            {
               SetProperty(ref _createdDate, value, "CreatedDate");
            }
         }
      }
      #endregion

      #region public string CriticalWork
      private string _criticalWork;

      /// <summary>
      /// AttType: String (60).  Null value allowed.
      /// </summary>
      [Column(Storage = "_criticalWork")]
      public string CriticalWork
      {
         get
         {
            return _criticalWork;
         }
         set
         {
            // A value that differs only in trailing text still passes. The whole string is
            // compared, not a prefix.
            if (_criticalWork != value)
            {
               SetProperty(ref _criticalWork, value, "CriticalWork");
            }
         }
      }
      #endregion

      #region public string CurrencyCode
      private string _currencyCode;

      /// <summary>
      /// AttType: CurrencyCode.  Null value allowed.
      /// </summary>
      [Column(Storage = "_currencyCode")]
      public string CurrencyCode
      {
         get
         {
            return _currencyCode;
         }
         set
         {
            // No validation against a list of codes happens here; any string that differs from the
            // stored one is forwarded.
            if (_currencyCode != value)
            {
               SetProperty(ref _currencyCode, value, "CurrencyCode");
            }
         }
      }
      #endregion

      #region public string CustOrderNo
      private string _custOrderNo;

      /// <summary>
      /// AttType: CUST_ORDER.  Null value allowed.
      /// </summary>
      [Column(Storage = "_custOrderNo")]
      public string CustOrderNo
      {
         get
         {
            return _custOrderNo;
         }
         set
         {
            if (_custOrderNo != value)
            {
               // Plain string column with no parsing. "0012" and "12" are different values for
               // this guard.
               SetProperty(ref _custOrderNo, value, "CustOrderNo");
            }
         }
      }
      #endregion

      #region public string CustOrderType
      private string _custOrderType;

      /// <summary>
      /// AttType: CUST_ORDER_TYPE.  Null value allowed.
      /// </summary>
      [Column(Storage = "_custOrderType")]
      public string CustOrderType
      {
         get
         {
            return _custOrderType;
         }
         set
         {
            if (_custOrderType != value)
            {
               // Independent of CustOrderNo: setting one never changes or checks the other.
               SetProperty(ref _custOrderType, value, "CustOrderType");
            }
         }
      }
      #endregion

      #region public string CustWarrType
      private string _custWarrType;

      /// <summary>
      /// AttType: CustWarrType.  Null value allowed.
      /// </summary>
      [Column(Storage = "_custWarrType")]
      public string CustWarrType
      {
         get
         {
            return _custWarrType;
         }
         set
         {
            if (_custWarrType != value)
            {
               // Holds a code as text; any differing string, including one that is only
               // whitespace, reaches SetProperty.
               SetProperty(ref _custWarrType, value, "CustWarrType");
            }
         }
      }
      #endregion

      #region public long? CustWarranty
      /// <summary>
      /// Nullable long: null is distinct from 0, so assigning 0 to a fresh row passes the guard and
      /// reaches SetProperty.
      /// </summary>
      private long? _custWarranty;

      /// <summary>
      /// AttType: Warranty.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_custWarranty")]
      public long? CustWarranty
      {
         get
         {
            return _custWarranty;
         }
         set
         {
            if (_custWarranty != value)
            {
               // Once a number is stored, assigning the same number again is skipped; assigning
               // null afterwards passes.
               SetProperty(ref _custWarranty, value, "CustWarranty");
            }
         }
      }
      #endregion

      #region public string CustomerNo
      private string _customerNo;

      /// <summary>
      /// AttType: CustomerNo.  Null value allowed.
      /// </summary>
      [Column(Storage = "_customerNo")]
      public string CustomerNo
      {
         get
         {
            return _customerNo;
         }
         set
         {
            if (_customerNo != value)
            {
               // Compared by exact characters only. No lookup of the customer happens when the
               // value changes.
               SetProperty(ref _customerNo, value, "CustomerNo");
            }
         }
      }
      #endregion

      #region public string DeliveryAddress
      private string _deliveryAddress;

      /// <summary>
      /// AttType: String (100).  Null value allowed.
      /// </summary>
      [Column(Storage = "_deliveryAddress")]
      public string DeliveryAddress
      {
         get
         {
            return _deliveryAddress;
         }
         set
         {
            if (_deliveryAddress != value)
            {
               // Multi-line text is kept as given. A change in line breaks alone counts as a
               // change.
               SetProperty(ref _deliveryAddress, value, "DeliveryAddress");
            }
         }
      }
      #endregion

      #region public string Description
      private string _description;

      /// <summary>
      /// AttType: String (35).  Not null value required.
      /// </summary>
      [Column(Storage = "_description")]
      public string Description
      {
         get
         {
            return _description;
         }
         set
         {
            if (_description != value)
            {
               // Compared and forwarded like the other string columns. This setter applies no
               // extra check of its own.
               SetProperty(ref _description, value, "Description");
            }
         }
      }
      #endregion

      #region public JtTaskDuplicateType? DuplicateType
      /// <summary>
      /// Nullable enum, initially null. A plain JtTaskDuplicateType value assigned here is wrapped,
      /// so comparison below uses lifted equality.
      /// </summary>
      private JtTaskDuplicateType? _duplicateType;

      /// <summary>
      /// AttType: JtTaskDuplicateType.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_duplicateType")]
      public JtTaskDuplicateType? DuplicateType
      {
         get
         {
            return _duplicateType;
         }
         set
         {
            if (_duplicateType != value)
            {
               // Reached only when the new enum value, or its presence, differs from the stored
               // one.
               SetProperty(ref _duplicateType, value, "DuplicateType");
            }
         }
      }
      #endregion

      #region public double? Duration
      /// <summary>
      /// Nullable double. Null means unset, and it is not the same as 0.0 in the comparison below.
      /// </summary>
      private double? _duration;

      /// <summary>
      /// AttType: Number.  Null value allowed.
      /// </summary>
      [Column(Storage = "_duration")]
      public double? Duration
      {
         get
         {
            return _duration;
         }
         set
         {
            // Exact floating-point comparison: 0.1 + 0.2 evaluates to 0.30000000000000004, which
            // differs from a stored 0.3, so the guard treats the two as a change.
            if (_duration != value)
            {
               SetProperty(ref _duration, value, "Duration");
            }
         }
      }
      #endregion

      #region public DateTime? EarliestStart
      private DateTime? _earliestStart;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_earliestStart")]
      public DateTime? EarliestStart
      {
         get
         {
            return _earliestStart;
         }
         set
         {
            // No ordering is checked against LatestStart, LatestFinish or FixedStart. Each date is
            // compared only with its own previous value.
            if (_earliestStart != value)
            {
               SetProperty(ref _earliestStart, value, "EarliestStart");
            }
         }
      }
      #endregion

      #region public string Email
      private string _email;

      /// <summary>
      /// AttType: String (100).  Null value allowed.
      /// </summary>
      [Column(Storage = "_email")]
      public string Email
      {
         get
         {
            return _email;
         }
         set
         {
            // No format check is applied. Any string that differs, well-formed or not, is
            // forwarded.
            if (_email != value)
            {
               SetProperty(ref _email, value, "Email");
            }
         }
      }
      #endregion

      #region public string ErrorCause
      private string _errorCause;

      /// <summary>
      /// AttType: MaintErrorCause.  Null value allowed.
      /// </summary>
      [Column(Storage = "_errorCause")]
      public string ErrorCause
      {
         get
         {
            return _errorCause;
         }
         set
         {
            if (_errorCause != value)
            {
               // Exact, case-sensitive comparison, so a code typed in a different case counts as a
               // new value.
               SetProperty(ref _errorCause, value, "ErrorCause");
            }
         }
      }
      #endregion

      #region public string ErrorCauseLong
      private string _errorCauseLong;

      /// <summary>
      /// AttType: String (2000).  Null value allowed.
      /// </summary>
      [Column(Storage = "_errorCauseLong")]
      public string ErrorCauseLong
      {
         get
         {
            return _errorCauseLong;
         }
         set
         {
            if (_errorCauseLong != value)
            {
               // Large free text is compared in full on every assignment, so the cost of the check
               // grows with the length of the strings.
               SetProperty(ref _errorCauseLong, value, "ErrorCauseLong");
            }
         }
      }
      #endregion

      #region public string ErrorClass
      private string _errorClass;

      /// <summary>
      /// AttType: Flex.  Null value allowed.
      /// </summary>
      [Column(Storage = "_errorClass")]
      public string ErrorClass
      {
         get
         {
            return _errorClass;
         }
         set
         {
            if (_errorClass != value)
            {
               // Same exact-match rule as the other string columns. Null, "" and " " are three
               // distinct values here.
               SetProperty(ref _errorClass, value, "ErrorClass");
            }
         }
      }
      #endregion

      #region public string ErrorDiscoverCode
      private string _errorDiscoverCode;

      /// <summary>
      /// AttType: Flex.  Null value allowed.
      /// </summary>
      [Column(Storage = "_errorDiscoverCode")]
      public string ErrorDiscoverCode
      {
         get
         {
            return _errorDiscoverCode;
         }
         set
         {
            if (_errorDiscoverCode != value)
            {
               // Only a differing value reaches SetProperty. Re-applying the stored value is a
               // no-op at this comparison.
               SetProperty(ref _errorDiscoverCode, value, "ErrorDiscoverCode");
            }
         }
      }
      #endregion

      #region public string ErrorSymptom
      private string _errorSymptom;

      /// <summary>
      /// AttType: MaintErrorWhat.  Null value allowed.
      /// </summary>
      [Column(Storage = "_errorSymptom")]
      public string ErrorSymptom
      {
         get
         {
            return _errorSymptom;
         }
         set
         {
            if (_errorSymptom != value)
            {
               // Stored exactly as passed in. No mapping between code and description happens in
               // this class.
               SetProperty(ref _errorSymptom, value, "ErrorSymptom");
            }
         }
      }
      #endregion

      #region public string ErrorType
      private string _errorType;

      /// <summary>
      /// AttType: JtErrorType.  Null value allowed.
      /// </summary>
      [Column(Storage = "_errorType")]
      public string ErrorType
      {
         get
         {
            return _errorType;
         }
         set
         {
            if (_errorType != value)
            {
               // Independent of ErrorClass, ErrorCause and ErrorSymptom. Each error column has its
               // own field and guard.
               SetProperty(ref _errorType, value, "ErrorType");
            }
         }
      }
      #endregion

      #region public FndBoolean? ExcludeFromScheduling
      /// <summary>
      /// Nullable FndBoolean, separate from AllowMultipleVisits. The two flags share a type but
      /// nothing links their values.
      /// </summary>
      private FndBoolean? _excludeFromScheduling;

      /// <summary>
      /// AttType: FndBooleanTag.  Null value allowed.
      /// </summary>
      [Column(Storage = "_excludeFromScheduling")]
      public FndBoolean? ExcludeFromScheduling
      {
         get
         {
            return _excludeFromScheduling;
         }
         set
         {
            // Null to a member, member to null, and member to another member all pass. Only an
            // identical state is skipped.
            if (_excludeFromScheduling != value)
            {
               SetProperty(ref _excludeFromScheduling, value, "ExcludeFromScheduling");
            }
         }
      }
      #endregion

      #region public string FailingComponent
      private string _failingComponent;

      /// <summary>
      /// AttType: Flex.  Null value allowed.
      /// </summary>
      [Column(Storage = "_failingComponent")]
      public string FailingComponent
      {
         get
         {
            return _failingComponent;
         }
         set
         {
            if (_failingComponent != value)
            {
               // A change between null and "" passes, since the two are different values for
               // string !=.
               SetProperty(ref _failingComponent, value, "FailingComponent");
            }
         }
      }
      #endregion

      #region public DateTime? FixedStart
      private DateTime? _fixedStart;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_fixedStart")]
      public DateTime? FixedStart
      {
         get
         {
            return _fixedStart;
         }
         set
         {
            if (_fixedStart != value)
            {
               // Compared by ticks only, like the other DateTime? columns, so a change of Kind
               // alone is not detected.
               SetProperty(ref _fixedStart, value, "FixedStart");
            }
         }
      }
      #endregion

      #region public string InternalRemark
      private string _internalRemark;

      /// <summary>
      /// AttType: String (2000).  Null value allowed.
      /// </summary>
      [Column(Storage = "_internalRemark")]
      public string InternalRemark
      {
         get
         {
            return _internalRemark;
         }
         set
         {
            if (_internalRemark != value)
            {
               // Not compared with Remark or LongDescription. Each text column is guarded only
               // against its own previous value.
               SetProperty(ref _internalRemark, value, "InternalRemark");
            }
         }
      }
      #endregion

      #region public string ItemClassFunction
      private string _itemClassFunction;

      /// <summary>
      /// AttType: String (35).  Null value allowed.
      /// </summary>
      [Column(Storage = "_itemClassFunction")]
      public string ItemClassFunction
      {
         get
         {
            return _itemClassFunction;
         }
         set
         {
            if (_itemClassFunction != value)
            {
               // Exact string comparison; no relation to ItemClassId is checked when this value
               // changes.
               SetProperty(ref _itemClassFunction, value, "ItemClassFunction");
            }
         }
      }
      #endregion

      #region public string ItemClassId
      private string _itemClassId;

      /// <summary>
      /// AttType: NskClassId.  Null value allowed.
      /// </summary>
      [Column(Storage = "_itemClassId")]
      public string ItemClassId
      {
         get
         {
            return _itemClassId;
         }
         set
         {
            if (_itemClassId != value)
            {
               // Compared without culture or case folding, so the same id in a different case is
               // treated as a change.
               SetProperty(ref _itemClassId, value, "ItemClassId");
            }
         }
      }
      #endregion

      #region public long? JobId
      private long? _jobId;

      /// <summary>
      /// AttType: Number.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_jobId")]
      public long? JobId
      {
         get
         {
            return _jobId;
         }
         set
         {
            // Lifted comparison on long?: 5 to 5 is skipped, while 5 to 6 and 5 to null both pass.
            if (_jobId != value)
            {
               SetProperty(ref _jobId, value, "JobId");
            }
         }
      }
      #endregion

      #region public DateTime? LatestFinish
      private DateTime? _latestFinish;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_latestFinish")]
      public DateTime? LatestFinish
      {
         get
         {
            return _latestFinish;
         }
         set
         {
            if (_latestFinish != value)
            {
               // A stored finish can be cleared to null; the lifted != treats that as a change.
               SetProperty(ref _latestFinish, value, "LatestFinish");
            }
         }
      }
      #endregion

      #region public DateTime? LatestStart
      private DateTime? _latestStart;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_latestStart")]
      public DateTime? LatestStart
      {
         get
         {
            return _latestStart;
         }
         set
         {
            // Nothing here keeps LatestStart before LatestFinish. Either value can be set in any
            // order.
            if (_latestStart != value)
            {
               SetProperty(ref _latestStart, value, "LatestStart");
            }
         }
      }
      #endregion

      #region public double? Latitude
      /// <summary>
      /// Nullable double that feeds HasLatLng. Until both this and Longitude hold values, HasLatLng
      /// reads false.
      /// </summary>
      private double? _latitude;

      /// <summary>
      /// AttType: Number.  Null value allowed.
      /// </summary>
      [Column(Storage = "_latitude")]
      public double? Latitude
      {
         get
         {
            return _latitude;
         }
         set
         {
            // NaN never equals itself under !=, so assigning NaN over a stored NaN still passes
            // the guard and calls SetProperty on every such assignment.
            if (_latitude != value)
            {
               // Once this runs, HasLatLng may switch to true without any further call, since it
               // reads the fields directly. That happens when Longitude already has a value and
               // the new latitude is non-null.
               SetProperty(ref _latitude, value, "Latitude");
            }
         }
      }
      #endregion

      #region public string LinastSegmentRevisionNo
      private string _linastSegmentRevisionNo;

      /// <summary>
      /// AttType: RevNo.  Null value allowed.
      /// </summary>
      [Column(Storage = "_linastSegmentRevisionNo")]
      public string LinastSegmentRevisionNo
      {
         get
         {
            return _linastSegmentRevisionNo;
         }
         set
         {
            if (_linastSegmentRevisionNo != value)
            {
               // Text comparison only: "2" and "02" are different revision strings here.
               SetProperty(ref _linastSegmentRevisionNo, value, "LinastSegmentRevisionNo");
            }
         }
      }
      #endregion

      #region public string LinastSegmentSq
      private string _linastSegmentSq;

      /// <summary>
      /// AttType: LocSequence.  Null value allowed.
      /// </summary>
      [Column(Storage = "_linastSegmentSq")]
      public string LinastSegmentSq
      {
         get
         {
            return _linastSegmentSq;
         }
         set
         {
            if (_linastSegmentSq != value)
            {
               // Stored as a string, so no numeric ordering applies. "10" and "9" are just two
               // different values.
               SetProperty(ref _linastSegmentSq, value, "LinastSegmentSq");
            }
         }
      }
      #endregion

      #region public long? LineNo
      private long? _lineNo;

      /// <summary>
      /// AttType: JobLineNo.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_lineNo")]
      public long? LineNo
      {
         get
         {
            return _lineNo;
         }
         set
         {
            if (_lineNo != value)
            {
               // Nullable long with lifted comparison. Moving from a number to null, or null to a
               // number, both pass.
               SetProperty(ref _lineNo, value, "LineNo");
            }
         }
      }
      #endregion

      #region public string LongDescription
      private string _longDescription;

      /// <summary>
      /// AttType: String (2000).  Null value allowed.
      /// </summary>
      [Column(Storage = "_longDescription")]
      public string LongDescription
      {
         get
         {
            return _longDescription;
         }
         set
         {
            if (_longDescription != value)
            {
               // The full text is compared on each set, and any difference, even a single
               // character, is forwarded.
               SetProperty(ref _longDescription, value, "LongDescription");
            }
         }
      }
      #endregion

      #region public double? Longitude
      /// <summary>
      /// The second half of the coordinate pair checked by HasLatLng. Setting this alone keeps
      /// HasLatLng false while Latitude is null.
      /// </summary>
      private double? _longitude;

      /// <summary>
      /// AttType: Number.  Null value allowed.
      /// </summary>
      [Column(Storage = "_longitude")]
      public double? Longitude
      {
         get
         {
            return _longitude;
         }
         set
         {
            // Exact double comparison, so a tiny rounding difference such as 10.0000001 versus
            // 10.0 counts as a new longitude.
            if (_longitude != value)
            {
               SetProperty(ref _longitude, value, "Longitude");
            }
         }
      }
      #endregion

      #region public string MaintTeamSite
      private string _maintTeamSite;

      /// <summary>
      /// AttType: String (5).  Null value allowed.
      /// </summary>
      [Column(Storage = "_maintTeamSite")]
      public string MaintTeamSite
      {
         get
         {
            return _maintTeamSite;
         }
         set
         {
            if (_maintTeamSite != value)
            {
               // Compared only with its own old value; no check against Site or OrganizationSite.
               SetProperty(ref _maintTeamSite, value, "MaintTeamSite");
            }
         }
      }
      #endregion

      #region public Double? MasterTaskSeq
      /// <summary>
      /// Backed by double?, while the property type is written as Double?, which is the same type
      /// in C#. A double holds integers exactly only up to 2^53 (9,007,199,254,740,992).
      /// </summary>
      private double? _masterTaskSeq;

      /// <summary>
      /// AttType: Number.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_masterTaskSeq")]
      public Double? MasterTaskSeq
      {
         get
         {
            return _masterTaskSeq;
         }
         set
         {
            // Lifted comparison of double?. The same NaN rule as for the coordinates applies: a
            // stored NaN never matches.
            if (_masterTaskSeq != value)
            {
               SetProperty(ref _masterTaskSeq, value, "MasterTaskSeq");
            }
         }
      }
      #endregion

      #region public string MobileTaskId
      private string _mobileTaskId;

      /// <summary>
      /// AttType: NTNVarchar5.  Null value allowed.
      /// </summary>
      [Column(Storage = "_mobileTaskId")]
      public string MobileTaskId
      {
         get
         {
            return _mobileTaskId;
         }
         set
         {
            // Besides being its own column, this value is what TaskSeqDisplay returns while
            // TaskSeq is zero or negative.
            if (_mobileTaskId != value)
            {
               SetProperty(ref _mobileTaskId, value, "MobileTaskId");
            }
         }
      }
      #endregion

      #region public DateTime? MpbLatestUpdate
      private DateTime? _mpbLatestUpdate;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_mpbLatestUpdate")]
      public DateTime? MpbLatestUpdate
      {
         get
         {
            return _mpbLatestUpdate;
         }
         set
         {
            if (_mpbLatestUpdate != value)
            {
               // Compared at tick precision; a timestamp that differs by even one tick passes the
               // guard.
               SetProperty(ref _mpbLatestUpdate, value, "MpbLatestUpdate");
            }
         }
      }
      #endregion

      #region public string NeedSignOff
      private string _needSignOff;

      /// <summary>
      /// AttType: String (60).  Null value allowed.
      /// </summary>
      [Column(Storage = "_needSignOff")]
      public string NeedSignOff
      {
         get
         {
            return _needSignOff;
         }
         set
         {
            if (_needSignOff != value)
            {
               // Text column compared exactly. Nothing here interprets the value as a yes or no
               // flag.
               SetProperty(ref _needSignOff, value, "NeedSignOff");
            }
         }
      }
      #endregion

      #region public long? NoteId
      private long? _noteId;

      /// <summary>
      /// AttType: NoteId.  Null value allowed.
      /// </summary>
      [Column(Storage = "_noteId")]
      public long? NoteId
      {
         get
         {
            return _noteId;
         }
         set
         {
            if (_noteId != value)
            {
               // Nullable long: 0 and null are different, so going from null to 0 is forwarded.
               SetProperty(ref _noteId, value, "NoteId");
            }
         }
      }
      #endregion

      #region public long? ObjCustWarranty
      private long? _objCustWarranty;

      /// <summary>
      /// AttType: Warranty.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_objCustWarranty")]
      public long? ObjCustWarranty
      {
         get
         {
            return _objCustWarranty;
         }
         set
         {
            if (_objCustWarranty != value)
            {
               // Independent of CustWarranty and ObjSupWarranty. Each warranty number has its own
               // field and guard.
               SetProperty(ref _objCustWarranty, value, "ObjCustWarranty");
            }
         }
      }
      #endregion

      #region public long? ObjSupWarranty
      private long? _objSupWarranty;

      /// <summary>
      /// AttType: Warranty.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_objSupWarranty")]
      public long? ObjSupWarranty
      {
         get
         {
            return _objSupWarranty;
         }
         set
         {
            if (_objSupWarranty != value)
            {
               // Only a differing value reaches SetProperty; null to null is skipped.
               SetProperty(ref _objSupWarranty, value, "ObjSupWarranty");
            }
         }
      }
      #endregion

      #region public string OperationalStatusId
      private string _operationalStatusId;

      /// <summary>
      /// AttType: String (100).  Null value allowed.
      /// </summary>
      [Column(Storage = "_operationalStatusId")]
      public string OperationalStatusId
      {
         get
         {
            return _operationalStatusId;
         }
         set
         {
            if (_operationalStatusId != value)
            {
               // Any differing string is forwarded. No status list is consulted in this setter.
               SetProperty(ref _operationalStatusId, value, "OperationalStatusId");
            }
         }
      }
      #endregion

      #region public long? OrderNo
      private long? _orderNo;

      /// <summary>
      /// AttType: WoNo.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_orderNo")]
      public long? OrderNo
      {
         get
         {
            return _orderNo;
         }
         set
         {
            if (_orderNo != value)
            {
               // A separate field from WoNo; setting one never updates the other.
               SetProperty(ref _orderNo, value, "OrderNo");
            }
         }
      }
      #endregion

      #region public string OrganizationId
      private string _organizationId;

      /// <summary>
      /// The Storage string repeats the private field's name as text, and no compiler check ties it
      /// to the field declared above.
      /// </summary>
      [Column(Storage = "_organizationId")]
      public string OrganizationId
      {
         get
         {
            return _organizationId;
         }
         set
         {
            if (_organizationId != value)
            {
               // Same guard as the documented columns: only a differing string is handed on with
               // the literal name "OrganizationId".
               SetProperty(ref _organizationId, value, "OrganizationId");
            }
         }
      }
      #endregion

      #region public string OrganizationSite
      private string _organizationSite;

      /// <summary>
      /// Like OrganizationId, the Storage value is a plain string naming the field above and must
      /// be kept in step with it by hand.
      /// </summary>
      [Column(Storage = "_organizationSite")]
      public string OrganizationSite
      {
         get
         {
            return _organizationSite;
         }
         set
         {
            if (_organizationSite != value)
            {
               // Compared exactly, with no relation to OrganizationId checked when this changes.
               SetProperty(ref _organizationSite, value, "OrganizationSite");
            }
         }
      }
      #endregion

      #region public string ParentTaskStepSeq
      private string _parentTaskStepSeq;

      /// <summary>
      /// AttType: String (15).  Null value allowed.
      /// </summary>
      [Column(Storage = "_parentTaskStepSeq")]
      public string ParentTaskStepSeq
      {
         get
         {
            return _parentTaskStepSeq;
         }
         set
         {
            if (_parentTaskStepSeq != value)
            {
               // Held as text, so "1.10" and "1.1" are different sequence strings here.
               SetProperty(ref _parentTaskStepSeq, value, "ParentTaskStepSeq");
            }
         }
      }
      #endregion

      #region public string PerformedActionId
      private string _performedActionId;

      /// <summary>
      /// AttType: MaintTaskPerformedAction.  Null value allowed.
      /// </summary>
      [Column(Storage = "_performedActionId")]
      public string PerformedActionId
      {
         get
         {
            return _performedActionId;
         }
         set
         {
            if (_performedActionId != value)
            {
               // Exact comparison; a differing code is forwarded without checking it against any
               // list.
               SetProperty(ref _performedActionId, value, "PerformedActionId");
            }
         }
      }
      #endregion

      #region public string PerformedSignOff
      private string _performedSignOff;

      /// <summary>
      /// AttType: String (60).  Null value allowed.
      /// </summary>
      [Column(Storage = "_performedSignOff")]
      public string PerformedSignOff
      {
         get
         {
            return _performedSignOff;
         }
         set
         {
            if (_performedSignOff != value)
            {
               // Not compared with NeedSignOff or PerformedWork; each text column is guarded on
               // its own.
               SetProperty(ref _performedSignOff, value, "PerformedSignOff");
            }
         }
      }
      #endregion

      #region public string PerformedWork
      private string _performedWork;

      /// <summary>
      /// AttType: String (60).  Null value allowed.
      /// </summary>
      [Column(Storage = "_performedWork")]
      public string PerformedWork
      {
         get
         {
            return _performedWork;
         }
         set
         {
            if (_performedWork != value)
            {
               // A value that differs only in trailing whitespace still passes and is forwarded.
               SetProperty(ref _performedWork, value, "PerformedWork");
            }
         }
      }
      #endregion

      #region public DateTime? PlannedFinish
      private DateTime? _plannedFinish;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_plannedFinish")]
      public DateTime? PlannedFinish
      {
         get
         {
            return _plannedFinish;
         }
         set
         {
            if (_plannedFinish != value)
            {
               // PlannedFinish earlier than PlannedStart is accepted; neither setter looks at the
               // other field.
               SetProperty(ref _plannedFinish, value, "PlannedFinish");
            }
         }
      }
      #endregion

      #region public DateTime? PlannedStart
      private DateTime? _plannedStart;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_plannedStart")]
      public DateTime? PlannedStart
      {
         get
         {
            return _plannedStart;
         }
         set
         {
            if (_plannedStart != value)
            {
               // Tick-level comparison: a start moved by one second is a change, and the same
               // instant with a different Kind is not.
               SetProperty(ref _plannedStart, value, "PlannedStart");
            }
         }
      }
      #endregion

      #region public long? PreAccountingId
      private long? _preAccountingId;

      /// <summary>
      /// AttType: AccountingId.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_preAccountingId")]
      public long? PreAccountingId
      {
         get
         {
            return _preAccountingId;
         }
         set
         {
            if (_preAccountingId != value)
            {
               // Nullable long, so null, 0 and any other number are all distinct values for this
               // guard.
               SetProperty(ref _preAccountingId, value, "PreAccountingId");
            }
         }
      }
      #endregion

      #region public string PreparedBy
      private string _preparedBy;

      /// <summary>
      /// AttType: PersonCode.  Null value allowed.
      /// </summary>
      [Column(Storage = "_preparedBy")]
      public string PreparedBy
      {
         get
         {
            return _preparedBy;
         }
         set
         {
            if (_preparedBy != value)
            {
               // Exact string comparison, matching the other person-code columns in this row.
               SetProperty(ref _preparedBy, value, "PreparedBy");
            }
         }
      }
      #endregion

      #region public string PriorityId
      private string _priorityId;

      /// <summary>
      /// AttType: WoPriority.  Null value allowed.
      /// </summary>
      [Column(Storage = "_priorityId")]
      public string PriorityId
      {
         get
         {
            return _priorityId;
         }
         set
         {
            if (_priorityId != value)
            {
               // Any differing code, including an empty string, reaches SetProperty.
               SetProperty(ref _priorityId, value, "PriorityId");
            }
         }
      }
      #endregion

      #region public string ReferenceNo
      private string _referenceNo;

      /// <summary>
      /// AttType: String (60).  Null value allowed.
      /// </summary>
      [Column(Storage = "_referenceNo")]
      public string ReferenceNo
      {
         get
         {
            return _referenceNo;
         }
         set
         {
            if (_referenceNo != value)
            {
               // Free text compared in full; there is no length cap applied here.
               SetProperty(ref _referenceNo, value, "ReferenceNo");
            }
         }
      }
      #endregion

      #region public string Remark
      private string _remark;

      /// <summary>
      /// AttType: String (35).  Null value allowed.
      /// </summary>
      [Column(Storage = "_remark")]
      public string Remark
      {
         get
         {
            return _remark;
         }
         set
         {
            if (_remark != value)
            {
               // Independent of InternalRemark; the two text columns never affect each other.
               SetProperty(ref _remark, value, "Remark");
            }
         }
      }
      #endregion

      #region public string ReportedBy
      private string _reportedBy;

      /// <summary>
      /// AttType: String (35).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedBy")]
      public string ReportedBy
      {
         get
         {
            return _reportedBy;
         }
         set
         {
            if (_reportedBy != value)
            {
               // Compared by exact characters, so a change only in case or spacing is forwarded.
               SetProperty(ref _reportedBy, value, "ReportedBy");
            }
         }
      }
      #endregion

      #region public MaintConnectionType? ReportedConnectionType
      private MaintConnectionType? _reportedConnectionType;

      /// <summary>
      /// AttType: MaintTaskConnectionType.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_reportedConnectionType")]
      public MaintConnectionType? ReportedConnectionType
      {
         get
         {
            return _reportedConnectionType;
         }
         set
         {
            // Independent of ActualConnectionType: the two fields are set and compared separately.
            if (_reportedConnectionType != value)
            {
               SetProperty(ref _reportedConnectionType, value, "ReportedConnectionType");
            }
         }
      }
      #endregion

      #region public DateTime? ReportedDate
      private DateTime? _reportedDate;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_reportedDate")]
      public DateTime? ReportedDate
      {
         get
         {
            return _reportedDate;
         }
         set
         {
            if (_reportedDate != value)
            {
               // Same tick-based comparison as the other timestamps, with Kind ignored.
               SetProperty(ref _reportedDate, value, "ReportedDate");
            }
         }
      }
      #endregion

      #region public string ReportedNonEquipObjDesc
      private string _reportedNonEquipObjDesc;

      /// <summary>
      /// AttType: String (70).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedNonEquipObjDesc")]
      public string ReportedNonEquipObjDesc
      {
         get
         {
            return _reportedNonEquipObjDesc;
         }
         set
         {
            if (_reportedNonEquipObjDesc != value)
            {
               // Not linked to ActualNonEquipObjDesc; setting the reported value leaves the actual
               // one as it was.
               SetProperty(ref _reportedNonEquipObjDesc, value, "ReportedNonEquipObjDesc");
            }
         }
      }
      #endregion

      #region public string ReportedNonEquipObjId
      private string _reportedNonEquipObjId;

      /// <summary>
      /// AttType: String (20).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedNonEquipObjId")]
      public string ReportedNonEquipObjId
      {
         get
         {
            return _reportedNonEquipObjId;
         }
         set
         {
            if (_reportedNonEquipObjId != value)
            {
               // A differing id is forwarded; an identical id is dropped at this check.
               SetProperty(ref _reportedNonEquipObjId, value, "ReportedNonEquipObjId");
            }
         }
      }
      #endregion

      #region public string ReportedNonEquipObjSite
      private string _reportedNonEquipObjSite;

      /// <summary>
      /// AttType: String (5).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedNonEquipObjSite")]
      public string ReportedNonEquipObjSite
      {
         get
         {
            return _reportedNonEquipObjSite;
         }
         set
         {
            if (_reportedNonEquipObjSite != value)
            {
               // Compared exactly; null and "" are treated as two different sites.
               SetProperty(ref _reportedNonEquipObjSite, value, "ReportedNonEquipObjSite");
            }
         }
      }
      #endregion

      #region public string ReportedObjConnLuName
      private string _reportedObjConnLuName;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedObjConnLuName")]
      public string ReportedObjConnLuName
      {
         get
         {
            return _reportedObjConnLuName;
         }
         set
         {
            if (_reportedObjConnLuName != value)
            {
               // Plain string with no validation; only inequality with the stored value is
               // checked.
               SetProperty(ref _reportedObjConnLuName, value, "ReportedObjConnLuName");
            }
         }
      }
      #endregion

      #region public string ReportedObjConnRowkey
      private string _reportedObjConnRowkey;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedObjConnRowkey")]
      public string ReportedObjConnRowkey
      {
         get
         {
            return _reportedObjConnRowkey;
         }
         set
         {
            if (_reportedObjConnRowkey != value)
            {
               // Whitespace and case both count, so "R1" and "r1" are different row keys here.
               SetProperty(ref _reportedObjConnRowkey, value, "ReportedObjConnRowkey");
            }
         }
      }
      #endregion

      #region public string ReportedObjectId
      private string _reportedObjectId;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedObjectId")]
      public string ReportedObjectId
      {
         get
         {
            return _reportedObjectId;
         }
         set
         {
            if (_reportedObjectId != value)
            {
               // Separate from ActualObjectId, and neither setter copies into the other.
               SetProperty(ref _reportedObjectId, value, "ReportedObjectId");
            }
         }
      }
      #endregion

      #region public string ReportedObjectSite
      private string _reportedObjectSite;

      /// <summary>
      /// AttType: String (5).  Null value allowed.
      /// </summary>
      [Column(Storage = "_reportedObjectSite")]
      public string ReportedObjectSite
      {
         get
         {
            return _reportedObjectSite;
         }
         set
         {
            if (_reportedObjectSite != value)
            {
               // Only a real change reaches SetProperty, the same as every other column setter in
               // this class.
               SetProperty(ref _reportedObjectSite, value, "ReportedObjectSite");
            }
         }
      }
      #endregion

      #region public string Site
      private string _site;

      /// <summary>
      /// AttType: SiteId.  Null value allowed.
      /// </summary>
      [Column(Storage = "_site")]
      public string Site
      {
         get
         {
            return _site;
         }
         set
         {
            if (_site != value)
            {
               // Compared only with its own previous value; no other site column is touched or
               // checked.
               SetProperty(ref _site, value, "Site");
            }
         }
      }
      #endregion

      #region public DateTime? SlaLatestFinish
      private DateTime? _slaLatestFinish;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_slaLatestFinish")]
      public DateTime? SlaLatestFinish
      {
         get
         {
            return _slaLatestFinish;
         }
         set
         {
            if (_slaLatestFinish != value)
            {
               // Timestamp with lifted comparison; clearing to null passes, and null to null is
               // skipped.
               SetProperty(ref _slaLatestFinish, value, "SlaLatestFinish");
            }
         }
      }
      #endregion

      #region public DateTime? SlaLatestStart
      private DateTime? _slaLatestStart;

      /// <summary>
      /// AttType: Timestamp.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_slaLatestStart")]
      public DateTime? SlaLatestStart
      {
         get
         {
            return _slaLatestStart;
         }
         set
         {
            if (_slaLatestStart != value)
            {
               // Nothing orders SlaLatestStart before SlaLatestFinish in this class.
               SetProperty(ref _slaLatestStart, value, "SlaLatestStart");
            }
         }
      }
      #endregion

      #region public string SourceConnectionLuName
      private string _sourceConnectionLuName;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceConnectionLuName")]
      public string SourceConnectionLuName
      {
         get
         {
            return _sourceConnectionLuName;
         }
         set
         {
            if (_sourceConnectionLuName != value)
            {
               // Exact string comparison with no lookup of the named value.
               SetProperty(ref _sourceConnectionLuName, value, "SourceConnectionLuName");
            }
         }
      }
      #endregion

      #region public string SourceId
      private string _sourceId;

      /// <summary>
      /// The source the task was raised from; tasks with the same source are linked.  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceId")]
      public string SourceId
      {
         get
         {
            return _sourceId;
         }
         set
         {
            if (_sourceId != value)
            {
               // The setter only compares and forwards the string. Nothing here looks up or
               // updates other tasks that share the same value.
               SetProperty(ref _sourceId, value, "SourceId");
            }
         }
      }
      #endregion

      #region public string SourceJtTaskSeq
      /// <summary>
      /// Held as a string, unlike the long TaskSeq. Comparing it with a TaskSeq needs a conversion,
      /// and "007" and "7" differ here.
      /// </summary>
      private string _sourceJtTaskSeq;

      /// <summary>
      /// AttType: JtTaskSeq.  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceJtTaskSeq")]
      public string SourceJtTaskSeq
      {
         get
         {
            return _sourceJtTaskSeq;
         }
         set
         {
            if (_sourceJtTaskSeq != value)
            {
               // Text comparison only, so two strings for the same number in different formats
               // both count as changes.
               SetProperty(ref _sourceJtTaskSeq, value, "SourceJtTaskSeq");
            }
         }
      }
      #endregion

      #region public string SourceObjConnRowkey
      private string _sourceObjConnRowkey;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceObjConnRowkey")]
      public string SourceObjConnRowkey
      {
         get
         {
            return _sourceObjConnRowkey;
         }
         set
         {
            if (_sourceObjConnRowkey != value)
            {
               // Independent of ActualObjConnRowkey and ReportedObjConnRowkey; each has its own
               // field and guard.
               SetProperty(ref _sourceObjConnRowkey, value, "SourceObjConnRowkey");
            }
         }
      }
      #endregion

      #region public string SourceRef1
      private string _sourceRef1;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceRef1")]
      public string SourceRef1
      {
         get
         {
            return _sourceRef1;
         }
         set
         {
            if (_sourceRef1 != value)
            {
               // One of four parallel reference slots, each with its own field and guard. Setting
               // SourceRef1 leaves SourceRef2 to SourceRef4 untouched.
               SetProperty(ref _sourceRef1, value, "SourceRef1");
            }
         }
      }
      #endregion

      #region public string SourceRef2
      private string _sourceRef2;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceRef2")]
      public string SourceRef2
      {
         get
         {
            return _sourceRef2;
         }
         set
         {
            if (_sourceRef2 != value)
            {
               // Compared exactly; no shift or copying between the numbered references happens.
               SetProperty(ref _sourceRef2, value, "SourceRef2");
            }
         }
      }
      #endregion

      #region public string SourceRef3
      private string _sourceRef3;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceRef3")]
      public string SourceRef3
      {
         get
         {
            return _sourceRef3;
         }
         set
         {
            if (_sourceRef3 != value)
            {
               // A differing value is forwarded with the literal name "SourceRef3" and nothing
               // else changes.
               SetProperty(ref _sourceRef3, value, "SourceRef3");
            }
         }
      }
      #endregion

      #region public string SourceRef4
      private string _sourceRef4;

      /// <summary>
      /// AttType: String (50).  Null value allowed.
      /// </summary>
      [Column(Storage = "_sourceRef4")]
      public string SourceRef4
      {
         get
         {
            return _sourceRef4;
         }
         set
         {
            if (_sourceRef4 != value)
            {
               // Same exact-match guard as the other three reference slots.
               SetProperty(ref _sourceRef4, value, "SourceRef4");
            }
         }
      }
      #endregion

      #region public string SupWarrType
      private string _supWarrType;

      /// <summary>
      /// AttType: SupWarrType.  Null value allowed.
      /// </summary>
      [Column(Storage = "_supWarrType")]
      public string SupWarrType
      {
         get
         {
            return _supWarrType;
         }
         set
         {
            if (_supWarrType != value)
            {
               // Separate from CustWarrType; each warranty type string is compared on its own.
               SetProperty(ref _supWarrType, value, "SupWarrType");
            }
         }
      }
      #endregion

      #region public long? SupWarranty
      private long? _supWarranty;

      /// <summary>
      /// AttType: Warranty.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_supWarranty")]
      public long? SupWarranty
      {
         get
         {
            return _supWarranty;
         }
         set
         {
            if (_supWarranty != value)
            {
               // Nullable long: null and 0 are different values here.
               SetProperty(ref _supWarranty, value, "SupWarranty");
            }
         }
      }
      #endregion

      #region public long TaskSeq
      /// <summary>
      /// Non-nullable long, so a new row starts at 0. TaskSeqDisplay therefore shows MobileTaskId
      /// until a positive sequence is assigned.
      /// </summary>
      private long _taskSeq;

      /// <summary>
      /// AttType: Number.  Not null value required.
      /// </summary>
      [Column(Storage = "_taskSeq")]
      public long TaskSeq
      {
         get
         {
            return _taskSeq;
         }
         set
         {
            // Plain long comparison with no null case. Assigning 0 to a fresh row is skipped
            // because the field already holds 0.
            if (_taskSeq != value)
            {
               // Once a positive value reaches this field, TaskSeqDisplay switches from
               // MobileTaskId to the number on its next read.
               SetProperty(ref _taskSeq, value, "TaskSeq");
            }
         }
      }
      #endregion

      #region public string TeamId
      private string _teamId;

      /// <summary>
      /// AttType: MaintenanceTeam.  Null value allowed.
      /// </summary>
      [Column(Storage = "_teamId")]
      public string TeamId
      {
         get
         {
            return _teamId;
         }
         set
         {
            if (_teamId != value)
            {
               // Exact string comparison; a differing team id is forwarded without any check
               // against AssignedWorker.
               SetProperty(ref _teamId, value, "TeamId");
            }
         }
      }
      #endregion

      #region public string TestPointId
      private string _testPointId;

      /// <summary>
      /// AttType: TestPoint.  Null value allowed.
      /// </summary>
      [Column(Storage = "_testPointId")]
      public string TestPointId
      {
         get
         {
            return _testPointId;
         }
         set
         {
            if (_testPointId != value)
            {
               // Not linked to TestPointSeq; setting the id leaves the sequence field as it was.
               SetProperty(ref _testPointId, value, "TestPointId");
            }
         }
      }
      #endregion

      #region public long? TestPointSeq
      private long? _testPointSeq;

      /// <summary>
      /// AttType: Number.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_testPointSeq")]
      public long? TestPointSeq
      {
         get
         {
            return _testPointSeq;
         }
         set
         {
            if (_testPointSeq != value)
            {
               // Nullable long with lifted comparison, so null to 0 counts as a change.
               SetProperty(ref _testPointSeq, value, "TestPointSeq");
            }
         }
      }
      #endregion

      #region public string VendorNo
      private string _vendorNo;

      /// <summary>
      /// AttType: VendorNo.  Null value allowed.
      /// </summary>
      [Column(Storage = "_vendorNo")]
      public string VendorNo
      {
         get
         {
            return _vendorNo;
         }
         set
         {
            if (_vendorNo != value)
            {
               // Any differing string reaches SetProperty; no vendor lookup happens here.
               SetProperty(ref _vendorNo, value, "VendorNo");
            }
         }
      }
      #endregion

      #region public long? WoNo
      private long? _woNo;

      /// <summary>
      /// AttType: WoNo.  Empty value allowed.
      /// </summary>
      [Column(Storage = "_woNo")]
      public long? WoNo
      {
         get
         {
            return _woNo;
         }
         set
         {
            if (_woNo != value)
            {
               // A separate field from OrderNo. The two are compared and set independently.
               SetProperty(ref _woNo, value, "WoNo");
            }
         }
      }
      #endregion

      #region public string WorkTypeId
      private string _workTypeId;

      /// <summary>
      /// AttType: WorkType.  Null value allowed.
      /// </summary>
      [Column(Storage = "_workTypeId")]
      public string WorkTypeId
      {
         get
         {
            return _workTypeId;
         }
         set
         {
            if (_workTypeId != value)
            {
               // The last column; it follows the same rule as the rest: compare with the stored
               // value, then forward only a real change.
               SetProperty(ref _workTypeId, value, "WorkTypeId");
            }
         }
      }
      #endregion

      #endregion
   }
}
