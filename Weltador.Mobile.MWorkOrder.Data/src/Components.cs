/*
 * Declares the row types mapped to tables through the WelriVio.Data attributes. Each class carries
 * [Table] and an [Index] naming its unique key columns, and every property maps to a private field
 * named in its [Column(Storage = ...)]. All properties share one pattern: the getter returns the
 * field, and the setter compares the new value with the field and passes only real changes to the
 * inherited SetProperty, along with the field by reference and the property name. No row shares
 * state with another, and each public parameterless constructor leaves every field at its default
 * until a caller assigns it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// The unique key spans four columns, so rows may share a template id and revision as long as
	/// the sequence or work list number differs. For example, (T1, A, 1, 10) and (T1, A, 2, 10)
	/// both fit, but a second (T1, A, 1, 10) repeats the key. Only the two string key columns are
	/// marked Mandatory. The two long key columns cannot be null and hold 0 until set.
	/// </summary>
	[Table]
	[Index(Name = "ix_task_template_spare", Columns = "TaskTemplateId, TaskTemplateRev, TaskTemplateSpareSeq, WorkListNo",
		   Unique = true)]
	public class TaskTemplateSpareRow : RowBase
	{
		#region Private fields

		/// <summary>
		/// The string and nullable fields use null for "no value". This lets a row tell an unset
		/// quantity or code apart from a zero or empty one.
		/// </summary>
		private string _conditionCode;
		private string _owner;
		private string _partNo;
		private PartOwnership? _partOwnership;
		private double? _planLineNo;
		private double? _plannedQty;
		private double? _qtyToInvoice;
		private string _spareContract;
		private string _taskTemplateId;
		private string _taskTemplateRev;
		/// <summary>
		/// These two long key fields have no null state. A row that never gets them assigned
		/// carries 0 in both key columns, so two such rows with the same template id and revision
		/// have equal keys.
		/// </summary>
		private long _taskTemplateSpareSeq;
		private long _workListNo;
		private WorkOrderInvoiceType? _workOrderInvoiceType;

		#endregion

		/// <summary>
		/// The constructor leaves every field at its default: null for strings and nullables, 0 for
		/// the longs.
		/// </summary>
		public TaskTemplateSpareRow()
		{
		}

		/// <summary>
		/// The setter guard uses the string != operator, which compares text, not references. An
		/// equal string held in another instance is no change and makes no SetProperty call. Null
		/// to null is also no change, while null to an empty string is a change.
		/// </summary>
		[Column(Storage = "_conditionCode")]
		public string ConditionCode
		{
			get { return _conditionCode; }
			set
			{
				if (_conditionCode != value)
				{
					// The field goes by ref so SetProperty can write it. The property name is a
					// string literal, so renaming the property calls for the same edit in this
					// literal.
					SetProperty(ref _conditionCode, value, "ConditionCode");
				}
			}
		}

		[Column(Storage = "_owner")]
		public string Owner
		{
			get { return _owner; }
			set
			{
				if (_owner != value)
				{
					SetProperty(ref _owner, value, "Owner");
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
					SetProperty(ref _partNo, value, "PartNo");
				}
			}
		}

		/// <summary>
		/// On a nullable enum, the lifted != treats null and any enum value as different, and two
		/// equal enum values as the same. Setting null over null makes no SetProperty call.
		/// </summary>
		[Column(Storage = "_partOwnership")]
		public PartOwnership? PartOwnership
		{
			get { return _partOwnership; }
			set
			{
				// The property shares its enum type's name. C# reads the type in the declaration
				// as the enum and the bare name inside the class as this property.
				if (_partOwnership != value)
				{
					SetProperty(ref _partOwnership, value, "PartOwnership");
				}
			}
		}

		/// <summary>
		/// Comparison on double? is exact. Setting 1.0 over 1.0 does nothing, while 1.0000001 over
		/// 1.0 counts as a change. NaN compares unequal even to itself, so assigning NaN again
		/// still reaches SetProperty.
		/// </summary>
		[Column(Storage = "_planLineNo")]
		public double? PlanLineNo
		{
			get { return _planLineNo; }
			set
			{
				if (_planLineNo != value)
				{
					SetProperty(ref _planLineNo, value, "PlanLineNo");
				}
			}
		}

		/// <summary>
		/// The quantity is stored as given; the setter puts no sign or range limit on it.
		/// </summary>
		[Column(Storage = "_plannedQty")]
		public double? PlannedQty
		{
			get { return _plannedQty; }
			set
			{
				if (_plannedQty != value)
				{
					SetProperty(ref _plannedQty, value, "PlannedQty");
				}
			}
		}

		[Column(Storage = "_qtyToInvoice")]
		public double? QtyToInvoice
		{
			get { return _qtyToInvoice; }
			set
			{
				if (_qtyToInvoice != value)
				{
					SetProperty(ref _qtyToInvoice, value, "QtyToInvoice");
				}
			}
		}

		[Column(Storage = "_spareContract")]
		public string SpareContract
		{
			get { return _spareContract; }
			set
			{
				if (_spareContract != value)
				{
					SetProperty(ref _spareContract, value, "SpareContract");
				}
			}
		}

		/// <summary>
		/// Mandatory, and the first column of the unique key together with the revision below.
		/// </summary>
		[Column(Storage = "_taskTemplateId", Mandatory = true)]
		public string TaskTemplateId
		{
			get { return _taskTemplateId; }
			set
			{
				if (_taskTemplateId != value)
				{
					SetProperty(ref _taskTemplateId, value, "TaskTemplateId");
				}
			}
		}

		[Column(Storage = "_taskTemplateRev", Mandatory = true)]
		public string TaskTemplateRev
		{
			get { return _taskTemplateRev; }
			set
			{
				if (_taskTemplateRev != value)
				{
					SetProperty(ref _taskTemplateRev, value, "TaskTemplateRev");
				}
			}
		}

		/// <summary>
		/// It is part of the unique key but not marked Mandatory. As a long it always has a value,
		/// 0 if never set.
		/// </summary>
		[Column(Storage = "_taskTemplateSpareSeq")]
		public long TaskTemplateSpareSeq
		{
			get { return _taskTemplateSpareSeq; }
			set
			{
				if (_taskTemplateSpareSeq != value)
				{
					SetProperty(ref _taskTemplateSpareSeq, value, "TaskTemplateSpareSeq");
				}
			}
		}

		/// <summary>
		/// It is the last key column. Two rows that match on template id, revision and sequence
		/// must differ here.
		/// </summary>
		[Column(Storage = "_workListNo")]
		public long WorkListNo
		{
			get { return _workListNo; }
			set
			{
				if (_workListNo != value)
				{
					SetProperty(ref _workListNo, value, "WorkListNo");
				}
			}
		}

		[Column(Storage = "_workOrderInvoiceType")]
		public WorkOrderInvoiceType? WorkOrderInvoiceType
		{
			get { return _workOrderInvoiceType; }
			set
			{
				// The guard treats a change between null and an invoice type as a change, like any
				// other nullable enum here.
				if (_workOrderInvoiceType != value)
				{
					SetProperty(ref _workOrderInvoiceType, value, "WorkOrderInvoiceType");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is the single Attribute column, so each attribute text can appear in at most
	/// one row of this table.
	/// </summary>
	[Table]
	[Index(Name = "ix_technical_attrib_std", Columns = "Attribute", Unique = true)]
	public class TechnicalAttribStdRow : RowBase
	{
		#region Private fields

		private string _attribDesc;
		/// <summary>
		/// Nullable, so a row can exist without a type, and the guard counts null to a value as a
		/// change.
		/// </summary>
		private TechnicalAttribType? _attribType;
		private string _attribute;

		#endregion

		public TechnicalAttribStdRow()
		{
		}

		/// <summary>
		///     <para>Technical Attribute Desc</para>
		/// </summary>
		[Column(Storage = "_attribDesc")]
		public string AttribDesc
		{
			get { return _attribDesc; }
			set
			{
				if (_attribDesc != value)
				{
					SetProperty(ref _attribDesc, value, "AttribDesc");
				}
			}
		}

		/// <summary>
		///     <para>Type of Attribute</para>
		/// </summary>
		[Column(Storage = "_attribType")]
		public TechnicalAttribType? AttribType
		{
			// Assigning the same enum value again makes no SetProperty call.
			get { return _attribType; }
			set
			{
				if (_attribType != value)
				{
					SetProperty(ref _attribType, value, "AttribType");
				}
			}
		}

		/// <summary>
		///     <para>Attribute</para>
		/// </summary>
		[Column(Storage = "_attribute", Mandatory = true)]
		public string Attribute
		{
			// Both Mandatory and the whole unique key. Changing it on a stored row changes which
			// key the row holds.
			get { return _attribute; }
			set
			{
				if (_attribute != value)
				{
					SetProperty(ref _attribute, value, "Attribute");
				}
			}
		}
	}

	/// <summary>
	/// All three columns are Mandatory and form the key. The same attribute and class can appear in
	/// many rows with differing text, e.g. (A, C, "x") and (A, C, "y"), but a repeat of (A, C, "x")
	/// clashes.
	/// </summary>
	[Table]
	[Index(Name = "ix_technical_attrib_text", Columns = "Attribute, TechnicalClass, ValueText", Unique = true)]
	public class TechnicalAttribTextRow : RowBase
	{
		#region Private fields

		private string _attribute;
		private string _technicalClass;
		private string _valueText;

		#endregion

		/// <summary>
		/// Starts with all three key strings null; each must be assigned to meet its Mandatory
		/// mark.
		/// </summary>
		public TechnicalAttribTextRow()
		{
		}

		/// <summary>
		///     <para>Attribute</para>
		/// </summary>
		[Column(Storage = "_attribute", Mandatory = true)]
		public string Attribute
		{
			get { return _attribute; }
			set
			{
				// The comparison is by text, so two strings that differ only in letter case count
				// as different and reach SetProperty.
				if (_attribute != value)
				{
					SetProperty(ref _attribute, value, "Attribute");
				}
			}
		}

		/// <summary>
		///     <para>Technical Class</para>
		/// </summary>
		[Column(Storage = "_technicalClass", Mandatory = true)]
		public string TechnicalClass
		{
			get { return _technicalClass; }
			set
			{
				if (_technicalClass != value)
				{
					SetProperty(ref _technicalClass, value, "TechnicalClass");
				}
			}
		}

		/// <summary>
		///     <para>Value as Text</para>
		/// </summary>
		[Column(Storage = "_valueText", Mandatory = true)]
		public string ValueText
		{
			// Part of the key, so editing this text on a row can move it onto a key another row
			// already holds.
			get { return _valueText; }
			set
			{
				if (_valueText != value)
				{
					SetProperty(ref _valueText, value, "ValueText");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is the TechnicalClass column alone; the two description columns are free text
	/// and can repeat across rows.
	/// </summary>
	[Table]
	[Index(Name = "ix_technical_class", Columns = "TechnicalClass", Unique = true)]
	public class TechnicalClassRow : RowBase
	{
		#region Private fields

		private string _description;
		private string _descriptionLong;
		private string _technicalClass;

		#endregion

		/// <summary>
		/// Leaves all three strings null until assigned.
		/// </summary>
		public TechnicalClassRow()
		{
		}

		/// <summary>
		///     <para>Description</para>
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

		/// <summary>
		///     <para>Long Description</para>
		/// </summary>
		[Column(Storage = "_descriptionLong")]
		public string DescriptionLong
		{
			get { return _descriptionLong; }
			set
			{
				if (_descriptionLong != value)
				{
					SetProperty(ref _descriptionLong, value, "DescriptionLong");
				}
			}
		}

		/// <summary>
		///     <para>Technical Class</para>
		/// </summary>
		[Column(Storage = "_technicalClass", Mandatory = true)]
		public string TechnicalClass
		{
			// The only Mandatory column here and the whole key of this table.
			get { return _technicalClass; }
			set
			{
				if (_technicalClass != value)
				{
					SetProperty(ref _technicalClass, value, "TechnicalClass");
				}
			}
		}
	}

	/// <summary>
	/// The key is TechnicalSpecNo alone. It is a long not marked Mandatory, so a row never assigned
	/// one holds 0, and two such rows share that key.
	/// </summary>
	[Table]
	[Index(Name = "ix_technical_object_reference", Columns = "TechnicalSpecNo", Unique = true)]
	public class TechnicalObjectReferenceRow : RowBase
	{
		#region Private fields

		/// <summary>
		/// DateTime? equality compares tick counts and ignores DateTimeKind. A local and a UTC
		/// value with the same ticks count as equal, and the setter then makes no SetProperty call.
		/// </summary>
		private DateTime? _dtOk;
		private string _keyRef;
		private string _keyValue;
		private string _luName;
		private string _okSign;
		/// <summary>
		/// Nullable enum, so an unset state is kept apart from each enum value.
		/// </summary>
		private TechnicalObjRefApproved? _okYesNo;
		private string _technicalClass;
		private long _technicalSpecNo;

		#endregion

		public TechnicalObjectReferenceRow()
		{
		}

		/// <summary>
		///     <para>OK Date</para>
		/// </summary>
		[Column(Storage = "_dtOk")]
		public DateTime? DtOk
		{
			get { return _dtOk; }
			set
			{
				// Null to a date and a date to null both count as changes. Only two equal tick
				// counts, or null over null, are skipped.
				if (_dtOk != value)
				{
					SetProperty(ref _dtOk, value, "DtOk");
				}
			}
		}

		/// <summary>
		///     <para>Key Reference</para>
		/// </summary>
		[Column(Storage = "_keyRef")]
		public string KeyRef
		{
			get { return _keyRef; }
			set
			{
				// Stored as given text; nothing here links it to KeyValue or LuName.
				if (_keyRef != value)
				{
					SetProperty(ref _keyRef, value, "KeyRef");
				}
			}
		}

		/// <summary>
		///     <para>Key</para>
		/// </summary>
		[Column(Storage = "_keyValue")]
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
		///     <para>Logical Unit</para>
		/// </summary>
		[Column(Storage = "_luName")]
		public string LuName
		{
			get { return _luName; }
			set
			{
				if (_luName != value)
				{
					SetProperty(ref _luName, value, "LuName");
				}
			}
		}

		/// <summary>
		///     <para>OK Sign</para>
		/// </summary>
		[Column(Storage = "_okSign")]
		public string OkSign
		{
			get { return _okSign; }
			set
			{
				if (_okSign != value)
				{
					// The guard compares text, so reassigning an equal signature string does
					// nothing.
					SetProperty(ref _okSign, value, "OkSign");
				}
			}
		}

		/// <summary>
		///     <para>OK</para>
		/// </summary>
		[Column(Storage = "_okYesNo")]
		public TechnicalObjRefApproved? OkYesNo
		{
			get { return _okYesNo; }
			set
			{
				if (_okYesNo != value)
				{
					// Setting null over an existing approval value counts as a change and reaches
					// SetProperty.
					SetProperty(ref _okYesNo, value, "OkYesNo");
				}
			}
		}

		/// <summary>
		///     <para>Technical Class</para>
		/// </summary>
		[Column(Storage = "_technicalClass")]
		public string TechnicalClass
		{
			get { return _technicalClass; }
			set
			{
				if (_technicalClass != value)
				{
					// Not Mandatory in this table, unlike the TechnicalClass columns of the spec
					// tables below, so a reference row may hold null here.
					SetProperty(ref _technicalClass, value, "TechnicalClass");
				}
			}
		}

		/// <summary>
		///     <para>Technical Specification No</para>
		/// </summary>
		[Column(Storage = "_technicalSpecNo")]
		public long TechnicalSpecNo
		{
			get { return _technicalSpecNo; }
			set
			{
				// The whole key of this table. Editing it on a stored row changes which key the
				// row holds.
				if (_technicalSpecNo != value)
				{
					SetProperty(ref _technicalSpecNo, value, "TechnicalSpecNo");
				}
			}
		}
	}

	/// <summary>
	/// The key is the triple Attribute, TechnicalClass, TechnicalSpecNo, so a spec number holds at
	/// most one alphanumeric row per attribute and class. Only the two strings are Mandatory; the
	/// spec number defaults to 0.
	/// </summary>
	[Table]
	[Index(Name = "ix_technical_spec_alphanum", Columns = "Attribute, TechnicalClass, TechnicalSpecNo", Unique = true)]
	public class TechnicalSpecAlphanumRow : RowBase
	{
		#region Private fields

		/// <summary>
		/// Nullable long, kept apart from the key columns. Null to 0 counts as a change.
		/// </summary>
		private long? _attribNumber;
		private string _attribute;
		private string _info;
		private string _technicalClass;
		private long _technicalSpecNo;
		private string _valueText;

		#endregion

		public TechnicalSpecAlphanumRow()
		{
		}

		/// <summary>
		///     <para>Technical Attribute Number</para>
		/// </summary>
		[Column(Storage = "_attribNumber")]
		public long? AttribNumber
		{
			// Getter returns the field as is; null means never set or cleared.
			get { return _attribNumber; }
			set
			{
				if (_attribNumber != value)
				{
					SetProperty(ref _attribNumber, value, "AttribNumber");
				}
			}
		}

		/// <summary>
		///     <para>Attribute</para>
		/// </summary>
		[Column(Storage = "_attribute", Mandatory = true)]
		public string Attribute
		{
			get { return _attribute; }
			set
			{
				if (_attribute != value)
				{
					SetProperty(ref _attribute, value, "Attribute");
				}
			}
		}

		/// <summary>
		///     <para>Alpha-numeric information</para>
		/// </summary>
		[Column(Storage = "_info")]
		public string Info
		{
			get { return _info; }
			set
			{
				// Stored text is taken as given; no length or format check is made here.
				if (_info != value)
				{
					SetProperty(ref _info, value, "Info");
				}
			}
		}

		/// <summary>
		///     <para>Technical Class</para>
		/// </summary>
		[Column(Storage = "_technicalClass", Mandatory = true)]
		public string TechnicalClass
		{
			get { return _technicalClass; }
			set
			{
				if (_technicalClass != value)
				{
					SetProperty(ref _technicalClass, value, "TechnicalClass");
				}
			}
		}

		/// <summary>
		///     <para>Technical Specification No</para>
		/// </summary>
		[Column(Storage = "_technicalSpecNo")]
		public long TechnicalSpecNo
		{
			get { return _technicalSpecNo; }
			set
			{
				if (_technicalSpecNo != value)
				{
					// The third key column. As a long it always has a value, so a row never
					// assigned one is keyed on 0.
					SetProperty(ref _technicalSpecNo, value, "TechnicalSpecNo");
				}
			}
		}

		/// <summary>
		///     <para>Value As Text</para>
		/// </summary>
		[Column(Storage = "_valueText")]
		public string ValueText
		{
			get { return _valueText; }
			set
			{
				if (_valueText != value)
				{
					// Not Mandatory, so a row can hold null text for its attribute.
					SetProperty(ref _valueText, value, "ValueText");
				}
			}
		}
	}

	/// <summary>
	/// Same key shape as the alphanumeric table, but each table has its own index. Nothing shown
	/// here stops the same triple from appearing in both tables.
	/// </summary>
	[Table]
	[Index(Name = "ix_technical_spec_numeric", Columns = "Attribute, TechnicalClass, TechnicalSpecNo", Unique = true)]
	public class TechnicalSpecNumericRow : RowBase
	{
		#region Private fields

		/// <summary>
		/// The primary value and unit and the alternative value and unit are stored side by side.
		/// No code here converts one into the other.
		/// </summary>
		private string _altUnit;
		private double? _altValueNo;
		private long? _attribNumber;
		private string _attribute;
		private string _info;
		/// <summary>
		/// Both limits are nullable doubles, and the setters store any value. No check here ties
		/// ValueNo to LowerLimit or UpperLimit, or the two limits to each other.
		/// </summary>
		private double? _lowerLimit;
		private string _technicalClass;
		private long _technicalSpecNo;
		private string _technicalUnit;
		private double? _upperLimit;
		private double? _valueNo;

		#endregion

		public TechnicalSpecNumericRow()
		{
		}

		/// <summary>
		///     <para>Alternative Measurement</para>
		/// </summary>
		[Column(Storage = "_altUnit")]
		public string AltUnit
		{
			get { return _altUnit; }
			set
			{
				if (_altUnit != value)
				{
					SetProperty(ref _altUnit, value, "AltUnit");
				}
			}
		}

		/// <summary>
		///     <para>Alt. Value</para>
		/// </summary>
		[Column(Storage = "_altValueNo")]
		public double? AltValueNo
		{
			get { return _altValueNo; }
			set
			{
				// The double? guard skips only exact equal values. A recomputed value with a tiny
				// rounding difference still counts as a change.
				if (_altValueNo != value)
				{
					SetProperty(ref _altValueNo, value, "AltValueNo");
				}
			}
		}

		/// <summary>
		///     <para>Technical Attribute Number</para>
		/// </summary>
		[Column(Storage = "_attribNumber")]
		public long? AttribNumber
		{
			get { return _attribNumber; }
			set
			{
				if (_attribNumber != value)
				{
					SetProperty(ref _attribNumber, value, "AttribNumber");
				}
			}
		}

		/// <summary>
		///     <para>Attribute</para>
		/// </summary>
		[Column(Storage = "_attribute", Mandatory = true)]
		public string Attribute
		{
			get { return _attribute; }
			set
			{
				// Mandatory and the first key column. Together with TechnicalClass and
				// TechnicalSpecNo it picks out one numeric row.
				if (_attribute != value)
				{
					SetProperty(ref _attribute, value, "Attribute");
				}
			}
		}

		/// <summary>
		///     <para>Information</para>
		/// </summary>
		[Column(Storage = "_info")]
		public string Info
		{
			get { return _info; }
			set
			{
				if (_info != value)
				{
					SetProperty(ref _info, value, "Info");
				}
			}
		}

		/// <summary>
		///     <para>Lower Limit</para>
		/// </summary>
		[Column(Storage = "_lowerLimit")]
		public double? LowerLimit
		{
			get { return _lowerLimit; }
			set
			{
				// Null to 0.0 counts as a change, so clearing a limit and setting it to zero are
				// not the same here.
				if (_lowerLimit != value)
				{
					SetProperty(ref _lowerLimit, value, "LowerLimit");
				}
			}
		}

		/// <summary>
		///     <para>Technical Class</para>
		/// </summary>
		[Column(Storage = "_technicalClass", Mandatory = true)]
		public string TechnicalClass
		{
			get { return _technicalClass; }
			set
			{
				if (_technicalClass != value)
				{
					SetProperty(ref _technicalClass, value, "TechnicalClass");
				}
			}
		}

		/// <summary>
		///     <para>Technical Specification No</para>
		/// </summary>
		[Column(Storage = "_technicalSpecNo")]
		public long TechnicalSpecNo
		{
			get { return _technicalSpecNo; }
			set
			{
				// The last key column. As a long it cannot be null and reads 0 until set.
				if (_technicalSpecNo != value)
				{
					SetProperty(ref _technicalSpecNo, value, "TechnicalSpecNo");
				}
			}
		}

		/// <summary>
		///     <para>Measurement</para>
		/// </summary>
		[Column(Storage = "_technicalUnit")]
		public string TechnicalUnit
		{
			get { return _technicalUnit; }
			set
			{
				if (_technicalUnit != value)
				{
					SetProperty(ref _technicalUnit, value, "TechnicalUnit");
				}
			}
		}

		/// <summary>
		///     <para>Upper Limit</para>
		/// </summary>
		[Column(Storage = "_upperLimit")]
		public double? UpperLimit
		{
			get { return _upperLimit; }
			set
			{
				if (_upperLimit != value)
				{
					SetProperty(ref _upperLimit, value, "UpperLimit");
				}
			}
		}

		/// <summary>
		///     <para>Value</para>
		/// </summary>
		[Column(Storage = "_valueNo")]
		public double? ValueNo
		{
			get { return _valueNo; }
			set
			{
				// Setting NaN here again still reaches SetProperty, since NaN compares unequal to
				// itself.
				if (_valueNo != value)
				{
					SetProperty(ref _valueNo, value, "ValueNo");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is Type alone. MchType, KeyRef and LuName are not part of it and can repeat.
	/// </summary>
	[Table]
	[Index(Name = "ix_type_designation", Columns = "Type", Unique = true)]
	public class TypeDesignationRow : RowBase
	{
		#region Private fields

		private string _description;
		private string _keyRef;
		private string _luName;
		private string _mchType;
		private string _type;

		#endregion

		/// <summary>
		/// Leaves all five strings null; only Type is Mandatory.
		/// </summary>
		public TypeDesignationRow()
		{
		}

		/// <summary>
		///     <para>Description</para>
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

		/// <summary>
		///     <para>Key Reference</para>
		/// </summary>
		[Column(Storage = "_keyRef")]
		public string KeyRef
		{
			get { return _keyRef; }
			set
			{
				if (_keyRef != value)
				{
					SetProperty(ref _keyRef, value, "KeyRef");
				}
			}
		}

		/// <summary>
		///     <para>Logical Unit</para>
		/// </summary>
		[Column(Storage = "_luName")]
		public string LuName
		{
			get { return _luName; }
			set
			{
				if (_luName != value)
				{
					SetProperty(ref _luName, value, "LuName");
				}
			}
		}

		/// <summary>
		///     <para>Type</para>
		/// </summary>
		[Column(Storage = "_mchType")]
		public string MchType
		{
			get { return _mchType; }
			set
			{
				// Stored apart from Type; changing it does not touch the key.
				if (_mchType != value)
				{
					SetProperty(ref _mchType, value, "MchType");
				}
			}
		}

		/// <summary>
		///     <para>Type-Designation</para>
		/// </summary>
		[Column(Storage = "_type", Mandatory = true)]
		public string Type
		{
			get { return _type; }
			set
			{
				if (_type != value)
				{
					// The key column. Editing it can move the row onto a key another row holds.
					SetProperty(ref _type, value, "Type");
				}
			}
		}
	}

	/// <summary>
	/// All three key columns are Mandatory strings. One user can link to the same warehouse id
	/// under two contracts, as two rows with different keys.
	/// </summary>
	[Table]
	[Index(Name = "ix_user_warehouse_connection", Columns = "Contract, UserId, WarehouseId", Unique = true)]
	public class UserWarehouseConnectionRow : RowBase
	{
		#region Private fields

		private string _contract;
		/// <summary>
		/// Nullable and outside the key, so nothing in this table limits how many of one user's
		/// rows carry it.
		/// </summary>
		private FndBoolean? _defaultWarehouse;
		private string _userId;
		private string _warehouseId;

		#endregion

		public UserWarehouseConnectionRow()
		{
		}

		/// <summary>
		///     <para>Warehouse Site</para>
		/// </summary>
		[Column(Storage = "_contract", Mandatory = true)]
		public string Contract
		{
			get { return _contract; }
			set
			{
				if (_contract != value)
				{
					// The first key column. Its text is compared as given, so different letter
					// case makes a different key.
					SetProperty(ref _contract, value, "Contract");
				}
			}
		}

		/// <summary>
		///     <para>Default</para>
		/// </summary>
		[Column(Storage = "_defaultWarehouse")]
		public FndBoolean? DefaultWarehouse
		{
			get { return _defaultWarehouse; }
			set
			{
				if (_defaultWarehouse != value)
				{
					// Null to a value, or one value to another, counts as a change. Null over null
					// does not.
					SetProperty(ref _defaultWarehouse, value, "DefaultWarehouse");
				}
			}
		}

		/// <summary>
		///     <para>User Identity</para>
		/// </summary>
		[Column(Storage = "_userId", Mandatory = true)]
		public string UserId
		{
			get { return _userId; }
			set
			{
				if (_userId != value)
				{
					SetProperty(ref _userId, value, "UserId");
				}
			}
		}

		/// <summary>
		///     <para>Warehouse ID</para>
		/// </summary>
		[Column(Storage = "_warehouseId", Mandatory = true)]
		public string WarehouseId
		{
			get { return _warehouseId; }
			set
			{
				if (_warehouseId != value)
				{
					SetProperty(ref _warehouseId, value, "WarehouseId");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is ErrClass alone; Description is free text.
	/// </summary>
	[Table]
	[Index(Name = "ix_work_order_class_code", Columns = "ErrClass", Unique = true)]
	public class WorkOrderClassCodeRow : RowBase
	{
		#region Private fields

		private string _description;
		private string _errClass;

		#endregion

		/// <summary>
		/// Leaves both strings null until assigned.
		/// </summary>
		public WorkOrderClassCodeRow()
		{
		}

		/// <summary>
		///     <para>Description</para>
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

		/// <summary>
		///     <para>Class</para>
		/// </summary>
		[Column(Storage = "_errClass", Mandatory = true)]
		public string ErrClass
		{
			get { return _errClass; }
			set
			{
				if (_errClass != value)
				{
					// Mandatory key column, compared by text in the guard.
					SetProperty(ref _errClass, value, "ErrClass");
				}
			}
		}
	}

	/// <summary>
	/// The key is the ordered pair of the two numbers. (1, 2) and (2, 1) count as different keys,
	/// while (1, 2) twice clashes. Both are longs not marked Mandatory, so an unset row holds (0,
	/// 0).
	/// </summary>
	[Table]
	[Index(Name = "ix_work_order_connection", Columns = "ConnectedWoNo, WoNo", Unique = true)]
	public class WorkOrderConnectionRow : RowBase
	{
		#region Private fields

		private long _connectedWoNo;
		private long _woNo;

		#endregion

		/// <summary>
		/// Both numbers start at 0; set both before the row's key is meaningful.
		/// </summary>
		public WorkOrderConnectionRow()
		{
		}

		/// <summary>
		///     <para>WO No</para>
		/// </summary>
		[Column(Storage = "_connectedWoNo")]
		public long ConnectedWoNo
		{
			get { return _connectedWoNo; }
			set
			{
				if (_connectedWoNo != value)
				{
					// Long compare is exact; reassigning the same number makes no SetProperty
					// call.
					SetProperty(ref _connectedWoNo, value, "ConnectedWoNo");
				}
			}
		}

		/// <summary>
		///     <para>WO No</para>
		/// </summary>
		[Column(Storage = "_woNo")]
		public long WoNo
		{
			get { return _woNo; }
			set
			{
				if (_woNo != value)
				{
					// The second key column; the existing label matches ConnectedWoNo, and only
					// the property name tells them apart.
					SetProperty(ref _woNo, value, "WoNo");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is ErrDiscoverCode alone; Description can repeat across rows.
	/// </summary>
	[Table]
	[Index(Name = "ix_work_order_disc_code", Columns = "ErrDiscoverCode", Unique = true)]
	public class WorkOrderDiscCodeRow : RowBase
	{
		#region Private fields

		private string _description;
		private string _errDiscoverCode;

		#endregion

		public WorkOrderDiscCodeRow()
		{
		}

		/// <summary>
		///     <para>Description</para>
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

		/// <summary>
		///     <para>Found At</para>
		/// </summary>
		[Column(Storage = "_errDiscoverCode", Mandatory = true)]
		public string ErrDiscoverCode
		{
			get { return _errDiscoverCode; }
			set
			{
				if (_errDiscoverCode != value)
				{
					// Mandatory and the whole key of this table.
					SetProperty(ref _errDiscoverCode, value, "ErrDiscoverCode");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is ErrSymptom alone. BlockLovUse is a plain string column, not a flag type,
	/// and is not part of the key.
	/// </summary>
	[Table]
	[Index(Name = "ix_work_order_sympt_code", Columns = "ErrSymptom", Unique = true)]
	public class WorkOrderSymptCodeRow : RowBase
	{
		#region Private fields

		/// <summary>
		/// Stored as free text. No code here limits what values it takes.
		/// </summary>
		private string _blockLovUse;
		private string _description;
		private string _errSymptom;

		#endregion

		public WorkOrderSymptCodeRow()
		{
		}

		/// <summary>
		///     <para>Block LOV Use</para>
		/// </summary>
		[Column(Storage = "_blockLovUse")]
		public string BlockLovUse
		{
			get { return _blockLovUse; }
			set
			{
				if (_blockLovUse != value)
				{
					SetProperty(ref _blockLovUse, value, "BlockLovUse");
				}
			}
		}

		/// <summary>
		///     <para>Description</para>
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

		/// <summary>
		///     <para>Symptom</para>
		/// </summary>
		[Column(Storage = "_errSymptom", Mandatory = true)]
		public string ErrSymptom
		{
			get { return _errSymptom; }
			set
			{
				if (_errSymptom != value)
				{
					// Mandatory key column; the guard skips equal text and passes any other value,
					// null included, to SetProperty.
					SetProperty(ref _errSymptom, value, "ErrSymptom");
				}
			}
		}
	}

	/// <summary>
	/// The unique key is ErrType alone, with the same column set as the symptom code table.
	/// </summary>
	[Table]
	[Index(Name = "ix_work_order_type_code", Columns = "ErrType", Unique = true)]
	public class WorkOrderTypeCodeRow : RowBase
	{
		#region Private fields

		/// <summary>
		/// Plain string, same as in the symptom table; nothing here turns it into a boolean.
		/// </summary>
		private string _blockLovUse;
		private string _description;
		private string _errType;

		#endregion

		public WorkOrderTypeCodeRow()
		{
		}

		/// <summary>
		///     <para>Block LOV Use</para>
		/// </summary>
		[Column(Storage = "_blockLovUse")]
		public string BlockLovUse
		{
			get { return _blockLovUse; }
			set
			{
				if (_blockLovUse != value)
				{
					SetProperty(ref _blockLovUse, value, "BlockLovUse");
				}
			}
		}

		/// <summary>
		///     <para>Description</para>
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

		/// <summary>
		///     <para>Type</para>
		/// </summary>
		[Column(Storage = "_errType", Mandatory = true)]
		public string ErrType
		{
			get { return _errType; }
			set
			{
				if (_errType != value)
				{
					// Mandatory key column, compared by text before SetProperty runs.
					SetProperty(ref _errType, value, "ErrType");
				}
			}
		}
	}
}
