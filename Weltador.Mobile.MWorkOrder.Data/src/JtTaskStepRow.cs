/*
 * Defines two stored row types, one for job task steps and one for document revisions, plus
 * helpers that tie a document revision to a task or a task step. Each column lives in a backing
 * field, and its setter calls the inherited SetProperty only when the new value differs from the
 * stored one. The attachment target of a document revision is kept as text. SetKeyRefFromTaskSeq
 * writes KeyRef, F1KeyRef, LuName and the additional key fields. GetAttachedType classifies
 * F1KeyRef by substring, and GetDocTaskSequenceFromKeyRef parses it back into string sequence
 * values. All three rely on the same "Lu:KEY=value^KEY=value^" layout, so a change to that layout
 * must be made in the writer and both readers.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Data;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Row for one task step. The unique index on (TaskSeq, TaskStepSeq) means a step sequence may
    /// appear only once within a task, so two rows carrying the same pair conflict.
    /// </summary>
    [Table]
    [Index(Name = "ix_jt_task_step", Columns = "TaskSeq, TaskStepSeq", Unique = true)]
    public class JtTaskStepRow : RowBase, ITaskChild, IGeoLocation
    {
        /// <summary>
        /// Each Column attribute below names its backing field by string in Storage, so renaming a
        /// field also requires changing the matching Storage text. The two non-nullable sequences
        /// stay 0 until they are assigned.
        /// </summary>
        private long _taskSeq;
        private string _createdBy;
        private DateTime? _createdDate;
        private string _description;
        private double? _latitude;
        private double? _longitude;
        private string _objectConnectionLuName;
        private string _objectConnectionRowkey;
        private MaintConnectionType? _objectConnectionType;
        private string _objectSite;
        private string _objectId;
        private JtTaskStepStates? _objstate;
        private long? _orderNo;
        private string _remark;
        private string _sourceConnectionLuName;
        private string _sourceConnectionRowkey;
        private string _sourceRef1;
        private string _sourceRef2;
        private string _sourceRef3;
        private long? _noteId;
        private long _taskStepSeq;

        public JtTaskStepRow()
        {
        }

        [Column(Storage = "_taskSeq")]
        public long TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                // The inequality check keeps SetProperty from running when the assigned value
                // equals the stored one. This pattern repeats in every setter in the file.
                if (_taskSeq != value)
                {
                    SetProperty<long>(ref _taskSeq, value, nameof(TaskSeq));
                }
            }
        }

        [Column(Storage = "_createdBy")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (_createdBy != value)
                {
                    SetProperty<string>(ref _createdBy, value, nameof(CreatedBy));
                }
            }
        }
        [Column(Storage = "_createdDate")]
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set
            {
                if (_createdDate != value)
                {
                    SetProperty<DateTime?>(ref _createdDate, value, nameof(CreatedDate));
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
        [Column(Storage = "_latitude")]
        public double? Latitude
        {
            get { return _latitude; }
            set
            {
                if (_latitude != value)
                {
                    SetProperty<double?>(ref _latitude, value, nameof(Latitude));
                }
            }
        }
        /// <summary>
        /// Not mapped to a column. It is true only when both coordinates are present, so a row with
        /// only a latitude or only a longitude counts as having no location.
        /// </summary>
        public bool HasLatLng => Latitude.HasValue && Longitude.HasValue;

        [Column(Storage = "_longitude")]
        public double? Longitude
        {
            get { return _longitude; }
            set
            {
                if (_longitude != value)
                {
                    SetProperty<double?>(ref _longitude, value, nameof(Longitude));
                }
            }
        }
        [Column(Storage = "_objectConnectionLuName")]
        public string ObjectConnectionLuName
        {
            get { return _objectConnectionLuName; }
            set
            {
                if (_objectConnectionLuName != value)
                {
                    SetProperty<string>(ref _objectConnectionLuName, value, nameof(ObjectConnectionLuName));
                }
            }
        }
        [Column(Storage = "_objectConnectionRowkey")]
        public string ObjectConnectionRowkey
        {
            get { return _objectConnectionRowkey; }
            set
            {
                if (_objectConnectionRowkey != value)
                {
                    SetProperty<string>(ref _objectConnectionRowkey, value, nameof(ObjectConnectionRowkey));
                }
            }
        }
        /// <summary>
        /// Nullable, so a row can carry no connection type at all. Here null compared with null
        /// counts as equal, which makes assigning null twice a no-op.
        /// </summary>
        [Column(Storage = "_objectConnectionType")]
        public MaintConnectionType? ObjectConnectionType
        {
            get { return _objectConnectionType; }
            set
            {
                if (_objectConnectionType != value)
                {
                    SetProperty<MaintConnectionType?>(ref _objectConnectionType, value, nameof(ObjectConnectionType));
                }
            }
        }
        [Column(Storage = "_objectId")]
        public string ObjectId
        {
            get { return _objectId; }
            set
            {
                if (_objectId != value)
                {
                    SetProperty<string>(ref _objectId, value, nameof(ObjectId));
                }
            }
        }
        [Column(Storage = "_objectSite")]
        public string ObjectSite
        {
            get { return _objectSite; }
            set
            {
                if (_objectSite != value)
                {
                    SetProperty<string>(ref _objectSite, value, nameof(ObjectSite));
                }
            }
        }

        [Column(Storage = "_objstate")]
        public JtTaskStepStates? Objstate
        {
            get { return _objstate; }
            set
            {
                if (_objstate != value)
                {
                    SetProperty<JtTaskStepStates?>(ref _objstate, value, nameof(Objstate));
                }
            }
        }
        /// <summary>
        /// Nullable link number. Assigning the same number again does not go through SetProperty
        /// because nullable longs compare by value.
        /// </summary>
        [Column(Storage = "_orderNo")]
        public long? OrderNo
        {
            get { return _orderNo; }
            set
            {
                if (_orderNo != value)
                {
                    SetProperty<long?>(ref _orderNo, value, nameof(OrderNo));
                }
            }
        }
         
        [Column(Storage = "_remark")]
        public string Remark
        {
            get { return _remark; }
            set
            {
                if (_remark != value)
                {
                    SetProperty<string>(ref _remark, value, nameof(Remark));
                }
            }
        }
        [Column(Storage = "_sourceConnectionLuName")]
        public string SourceConnectionLuName
        {
            get { return _sourceConnectionLuName; }
            set
            {
                if (_sourceConnectionLuName != value)
                {
                    SetProperty<string>(ref _sourceConnectionLuName, value, nameof(SourceConnectionLuName));
                }
            }
        }
        [Column(Storage = "_sourceConnectionRowkey")]
        public string SourceConnectionRowkey
        {
            get { return _sourceConnectionRowkey; }
            set
            {
                if (_sourceConnectionRowkey != value)
                {
                    SetProperty<string>(ref _sourceConnectionRowkey, value, nameof(SourceConnectionRowkey));
                }
            }
        }
        [Column(Storage = "_sourceRef1")]
        public string SourceRef1
        {
            get { return _sourceRef1; }
            set
            {
                if (_sourceRef1 != value)
                {
                    SetProperty<string>(ref _sourceRef1, value, nameof(SourceRef1));
                }
            }
        }
        [Column(Storage = "_sourceRef2")]
        public string SourceRef2
        {
            get { return _sourceRef2; }
            set
            {
                if (_sourceRef2 != value)
                {
                    SetProperty<string>(ref _sourceRef2, value, nameof(SourceRef2));
                }
            }
        }
        [Column(Storage = "_sourceRef3")]
        public string SourceRef3
        {
            get { return _sourceRef3; }
            set
            {
                if (_sourceRef3 != value)
                {
                    SetProperty<string>(ref _sourceRef3, value, nameof(SourceRef3));
                }
            }
        }
        [Column(Storage = "_noteId")]
        public long? NoteId
        {
            get { return _noteId; }
            set
            {
                if (_noteId != value)
                {
                    SetProperty<long?>(ref _noteId, value, nameof(NoteId));
                }
            }
        }

        /// <summary>
        /// Second key of the unique index declared on this type. Together with TaskSeq it
        /// identifies the step.
        /// </summary>
        [Column(Storage = "_taskStepSeq")]
        public long TaskStepSeq
        {
            get { return _taskStepSeq; }
            set
            {
                if (_taskStepSeq != value)
                {
                    SetProperty<long>(ref _taskStepSeq, value, nameof(TaskStepSeq));
                }
            }
        }
    }
    /// <summary>
    /// File links are on these records. Either header level or task step level.
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_document_revision", Columns = "DocClass, DocNo, DocSheet, F1KeyRef, KeyRef, LuName", Unique = true)]
    public class MobileDocumentRevisionRow : RowBase
    {
        private static string _jT_EI = "EXECUTION_INSTANCE_SEQ";
        /// <summary>
        /// GetAttachedType searches F1KeyRef for these texts. They match the key names and LU
        /// prefix that SetKeyRefFromTaskSeq writes.
        /// </summary>
        private static string _jT_TS = "TASK_STEP_SEQ";
        private static string _jT_TASK = "JtTask";

        /// <summary>
        /// SetKeyRefFromTaskSeq fills AdditionalKeyRef and AdditionalLuName with the execution
        /// instance reference, alongside the task or step key.
        /// </summary>
        private string _additionalKeyRef;
        private string _additionalLuName;
        private string _cliUniId;
        private string _docClass;
        private string _docLineState;
        private string _docNo;
        private string _docRev;
        private string _docRevText;
        private string _docSheet;
        private string _documentAccess;
        private string _documentType;
        private string _f1KeyRef;
        private string _fileName;
        private long? _fileNo;
        private string _fileType;
        private string _keyRef;
        private string _locationName;
        private string _luName;
        private string _newDocRevAdded;
        private string _oldDocNo;
        private string _oldDocRev;
        private string _oldDocRevRec;
        private string _oldDocSheet;
        private string _path;
        private long? _revNo;
        private string _title;

        /// <summary>
        /// Classifies the row from F1KeyRef alone. A null or empty value, or text containing
        /// neither marker, yields None. For example, "JtTask:TASK_SEQ=12^" contains "JtTask" but
        /// not "TASK_STEP_SEQ", so it yields Task.
        /// </summary>
        public DocAssignType GetAttachedType()
        {
            if (!string.IsNullOrEmpty(F1KeyRef))
            {
                // The step marker must be tested first. A step reference such as
                // "JtTaskStep:TASK_SEQ=12^TASK_STEP_SEQ=3^" also contains "JtTask", so swapping
                // the two tests would report every step attachment as a task attachment. The test
                // is case-sensitive.
                if (F1KeyRef.Contains(_jT_TS))
                     return DocAssignType.TaskStep;
                else if (F1KeyRef.Contains(_jT_TASK))
                    return DocAssignType.Task;
            }
            return DocAssignType.None;
        }

        public MobileDocumentRevisionRow() { }

        [Column(Storage = "_additionalKeyRef")]
        public string AdditionalKeyRef
        {
            get { return _additionalKeyRef; }
            set
            {
                if (_additionalKeyRef != value)
                {
                    SetProperty<string>(ref _additionalKeyRef, value, nameof(AdditionalKeyRef));
                }
            }
        }

        [Column(Storage = "_additionalLuName")]
        public string AdditionalLuName
        {
            get { return _additionalLuName; }
            set
            {
                if (_additionalLuName != value)
                {
                    SetProperty<string>(ref _additionalLuName, value, nameof(AdditionalLuName));
                }
            }
        }

        [Column(Storage = "_cliUniId")]
        public string CliUniId
        {
            get { return _cliUniId; }
            set
            {
                if (_cliUniId != value)
                {
                    SetProperty<string>(ref _cliUniId, value, nameof(CliUniId));
                }
            }
        }

        /// <summary>
        /// The six Mandatory columns, DocClass, DocNo, DocSheet, F1KeyRef, KeyRef and LuName, are
        /// exactly the columns of the unique index declared on this type.
        /// </summary>
        [Column(Storage = "_docClass", Mandatory = true)]
        public string DocClass
        {
            get { return _docClass; }
            set
            {
                if (_docClass != value)
                {
                    SetProperty<string>(ref _docClass, value, nameof(DocClass));
                }
            }
        }

        [Column(Storage = "_docLineState")]
        public string DocLineState
        {
            get { return _docLineState; }
            set
            {
                if (_docLineState != value)
                {
                    SetProperty<string>(ref _docLineState, value, nameof(DocLineState));
                }
            }
        }

        [Column(Storage = "_docNo", Mandatory = true)]
        public string DocNo
        {
            get { return _docNo; }
            set
            {
                if (_docNo != value)
                {
                    SetProperty<string>(ref _docNo, value, nameof(DocNo));
                }
            }
        }

        [Column(Storage = "_docRev")]
        public string DocRev
        {
            get { return _docRev; }
            set
            {
                if (_docRev != value)
                {
                    SetProperty<string>(ref _docRev, value, nameof(DocRev));
                }
            }
        }

        [Column(Storage = "_docRevText")]
        public string DocRevText
        {
            get { return _docRevText; }
            set
            {
                if (_docRevText != value)
                {
                    SetProperty<string>(ref _docRevText, value, nameof(DocRevText));
                }
            }
        }

        [Column(Storage = "_docSheet", Mandatory = true)]
        public string DocSheet
        {
            get { return _docSheet; }
            set
            {
                if (_docSheet != value)
                {
                    SetProperty<string>(ref _docSheet, value, nameof(DocSheet));
                }
            }
        }

        [Column(Storage = "_documentAccess")]
        public string DocumentAccess
        {
            get { return _documentAccess; }
            set
            {
                if (_documentAccess != value)
                {
                    SetProperty<string>(ref _documentAccess, value, nameof(DocumentAccess));
                }
            }
        }

        [Column(Storage = "_documentType")]
        public string DocumentType
        {
            get { return _documentType; }
            set
            {
                if (_documentType != value)
                {
                    SetProperty<string>(ref _documentType, value, nameof(DocumentType));
                }
            }
        }

        /// <summary>
        /// Holds the LU name, a colon, then the KeyRef text. Both GetAttachedType and
        /// GetDocTaskSequenceFromKeyRef read only this field, not KeyRef or LuName.
        /// </summary>
        [Column(Storage = "_f1KeyRef", Mandatory = true)]
        public string F1KeyRef
        {
            get { return _f1KeyRef; }
            set
            {
                if (_f1KeyRef != value)
                {
                    SetProperty<string>(ref _f1KeyRef, value, nameof(F1KeyRef));
                }
            }
        }

        [Column(Storage = "_fileName")]
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    SetProperty<string>(ref _fileName, value, nameof(FileName));
                }
            }
        }

        [Column(Storage = "_fileNo")]
        public long? FileNo
        {
            get { return _fileNo; }
            set
            {
                if (_fileNo != value)
                {
                    SetProperty<long?>(ref _fileNo, value, nameof(FileNo));
                }
            }
        }

        [Column(Storage = "_fileType")]
        public string FileType
        {
            get { return _fileType; }
            set
            {
                if (_fileType != value)
                {
                    SetProperty<string>(ref _fileType, value, nameof(FileType));
                }
            }
        }

        /// <summary>
        /// A sequence of KEY=value pairs, each ended by '^', as written by SetKeyRefFromTaskSeq. It
        /// is part of the unique index, so changing it changes the row's identity.
        /// </summary>
        [Column(Storage = "_keyRef", Mandatory = true)]
        public string KeyRef
        {
            get { return _keyRef; }
            set
            {
                if (_keyRef != value)
                {
                    SetProperty<string>(ref _keyRef, value, nameof(KeyRef));
                }
            }
        }

        [Column(Storage = "_locationName")]
        public string LocationName
        {
            get { return _locationName; }
            set
            {
                if (_locationName != value)
                {
                    SetProperty<string>(ref _locationName, value, nameof(LocationName));
                }
            }
        }

        /// <summary>
        /// When written by SetKeyRefFromTaskSeq, it equals the prefix before the colon in F1KeyRef.
        /// </summary>
        [Column(Storage = "_luName", Mandatory = true)]
        public string LuName
        {
            get { return _luName; }
            set
            {
                if (_luName != value)
                {
                    SetProperty<string>(ref _luName, value, nameof(LuName));
                }
            }
        }

        [Column(Storage = "_newDocRevAdded")]
        public string NewDocRevAdded
        {
            get { return _newDocRevAdded; }
            set
            {
                if (_newDocRevAdded != value)
                {
                    SetProperty<string>(ref _newDocRevAdded, value, nameof(NewDocRevAdded));
                }
            }
        }

        [Column(Storage = "_oldDocNo")]
        public string OldDocNo
        {
            get { return _oldDocNo; }
            set
            {
                if (_oldDocNo != value)
                {
                    SetProperty<string>(ref _oldDocNo, value, nameof(OldDocNo));
                }
            }
        }

        [Column(Storage = "_oldDocRev")]
        public string OldDocRev
        {
            get { return _oldDocRev; }
            set
            {
                if (_oldDocRev != value)
                {
                    SetProperty<string>(ref _oldDocRev, value, nameof(OldDocRev));
                }
            }
        }

        [Column(Storage = "_oldDocRevRec")]
        public string OldDocRevRec
        {
            get { return _oldDocRevRec; }
            set
            {
                if (_oldDocRevRec != value)
                {
                    SetProperty<string>(ref _oldDocRevRec, value, nameof(OldDocRevRec));
                }
            }
        }

        [Column(Storage = "_oldDocSheet")]
        public string OldDocSheet
        {
            get { return _oldDocSheet; }
            set
            {
                if (_oldDocSheet != value)
                {
                    SetProperty<string>(ref _oldDocSheet, value, nameof(OldDocSheet));
                }
            }
        }

        [Column(Storage = "_path")]
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    SetProperty<string>(ref _path, value, nameof(Path));
                }
            }
        }

        [Column(Storage = "_revNo")]
        public long? RevNo
        {
            get { return _revNo; }
            set
            {
                if (_revNo != value)
                {
                    SetProperty<long?>(ref _revNo, value, nameof(RevNo));
                }
            }
        }

        [Column(Storage = "_title")]
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    SetProperty<string>(ref _title, value, nameof(Title));
                }
            }
        }
    }
    /// <summary>
    /// Parsed key values, kept as strings rather than numbers. GetDocTaskSequenceFromKeyRef fills
    /// LU and the task sequence, and adds the step sequence only for step-level rows. It does not
    /// fill StrExecutionInstanceSeq.
    /// </summary>
    public class DocTaskSequence
    {
        public string LU { get; set; }
        public string StrTaskSeq { get; set; }
        public string StrTaskStepSeq { get; set; }
        public string StrExecutionInstanceSeq { get; set; }
    }
    public static class MobileDocumentRevisionRowExtension
    {
        /// <summary>
        /// Reverses the layout written by SetKeyRefFromTaskSeq. For example,
        /// "JtTaskStep:TASK_SEQ=12^TASK_STEP_SEQ=3^" gives LU "JtTaskStep", StrTaskSeq "12" and
        /// StrTaskStepSeq "3".
        /// </summary>
        public static DocTaskSequence GetDocTaskSequenceFromKeyRef(this MobileDocumentRevisionRow row)
        {
            DocTaskSequence taskSequence = null;
            if (row != null)
            {
                // Splitting on ':' must yield at least two parts. A null F1KeyRef, or one without
                // a colon, falls through to the null result.
                string[] strLUClean = row.F1KeyRef?.Split(':');
                if (strLUClean != null && strLUClean.Length > 1)
                {
                    // Because every pair ends with '^', the split leaves an empty trailing
                    // element. For example, "TASK_SEQ=12^" becomes ["TASK_SEQ=12", ""].
                    string[] strsKeyRef = strLUClean[1].Split('^');
                    // The LU prefix is compared exactly and case-sensitively, and values are then
                    // taken by position rather than by key name. The first pair is read as the
                    // task sequence and the second as the step sequence, whatever their key text
                    // says.
                    if (strLUClean[0] == "JtTask")
                    {
                        string rtn = GetSequenceValueInner(strsKeyRef[0]);
                        taskSequence = new DocTaskSequence() { LU = strLUClean[0], StrTaskSeq = rtn };
                        return taskSequence;
                    }
                    if (strLUClean[0] == "JtTaskStep")
                    {
                        string strTaskSeq = GetSequenceValueInner(strsKeyRef[0]);
                        // For a step reference the second '^' segment holds the step pair. In
                        // "TASK_SEQ=12^TASK_STEP_SEQ=3^" that is "TASK_STEP_SEQ=3", which gives
                        // "3".
                        string strTaskStepSeq = GetSequenceValueInner(strsKeyRef[1]);
                        taskSequence = new DocTaskSequence() { LU = strLUClean[0], StrTaskSeq = strTaskSeq, StrTaskStepSeq = strTaskStepSeq };
                        return taskSequence;
                    }
                }
            }
            // Still null here when the row is null, when F1KeyRef has no colon, or when the LU
            // prefix is neither "JtTask" nor "JtTaskStep".
            return taskSequence;
        }
        /// <summary>
        /// Returns the text between the first and second '='. "TASK_SEQ=12" gives "12", "TASK_SEQ="
        /// gives an empty string, and null input or text without '=' gives null.
        /// </summary>
        static string GetSequenceValueInner(string keyRef)
        {
            string[] kvPairs = keyRef?.Split('=');
            if (kvPairs == null || kvPairs.Count() <= 1)
                return null;
            return kvPairs[1];
        }

        /// <summary>
        /// Points the row at a task, or at a task step when taskStepSeq has a value. A null row is
        /// left untouched. KeyRef, F1KeyRef and LuName are unique-index columns, so re-pointing an
        /// existing row changes its key.
        /// </summary>
        public static void SetKeyRefFromTaskSeq(this MobileDocumentRevisionRow row, long taskSeq, long? executionInstanceSeq, long? taskStepSeq)
        {
            if (row != null )
            {
                if (taskStepSeq.HasValue)
                {
                    // With taskSeq 12 and taskStepSeq 3, this writes KeyRef
                    // "TASK_SEQ=12^TASK_STEP_SEQ=3^" and F1KeyRef
                    // "JtTaskStep:TASK_SEQ=12^TASK_STEP_SEQ=3^". GetAttachedType then reports
                    // TaskStep, and the parser yields "12" and "3". F1KeyRef is built from KeyRef,
                    // so KeyRef has to be assigned first.
                    row.KeyRef = $"TASK_SEQ={taskSeq}^TASK_STEP_SEQ={taskStepSeq}^";
                    row.F1KeyRef = "JtTaskStep:" + row.KeyRef;
                    row.LuName = "JtTaskStep";
                }
                else
                {
                    // With taskSeq 12 this writes "TASK_SEQ=12^" and "JtTask:TASK_SEQ=12^". The
                    // text has no TASK_STEP_SEQ, so GetAttachedType reports Task.
                    row.KeyRef = $"TASK_SEQ={taskSeq}^";
                    row.F1KeyRef = "JtTask:" + row.KeyRef;
                    row.LuName = "JtTask";
                }
                // Written in both branches. A null executionInstanceSeq interpolates as empty
                // text, giving "EXECUTION_INSTANCE_SEQ=^TASK_SEQ=12^" for task 12.
                row.AdditionalKeyRef = $"EXECUTION_INSTANCE_SEQ={executionInstanceSeq}^TASK_SEQ={taskSeq}^";
                row.AdditionalLuName = "JtExecutionInstance";
            }            
        }
    }
}
