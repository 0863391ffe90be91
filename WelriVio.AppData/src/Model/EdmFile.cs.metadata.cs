/*
 * Maps EdmFile to fnd$edm_file. The four document key columns plus DocType and FileNo are
 * mandatory server primary keys and form the unique index, so one document revision can have
 * several rows told apart by type and number. The Relation attribute links the four document
 * columns to DocIssue. Each row also carries a nullable AttachmentStatus and a FailReason string.
 */
using System;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$edm_file", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_edm_file", Unique = true, Columns = "DocClass,DocNo,DocSheet,DocRev,DocType,FileNo")]
    [global::WelriVio.Data.RelationAttribute(ReferencedRowType = typeof(global::WelriVio.AppData.Model.DocIssue), Columns = "DocClass,DocNo,DocSheet,DocRev", ReferencedColumns = "DocClass,DocNo,DocSheet,DocRev")]
    public partial class EdmFile
    {
        /// <summary>
        /// DocClass to DocRev must keep the names listed in the Relation attribute's Columns and
        /// ReferencedColumns.
        /// </summary>
        private global::System.String _docClass;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_docClass", Mandatory = true, ServerPrimaryKey = true)]
        public String DocClass
        {
            get { return _docClass; }
            set { SetProperty(ref _docClass, value, "DocClass"); }
        }

        private global::System.String _docNo;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_docNo", Mandatory = true, ServerPrimaryKey = true)]
        public String DocNo
        {
            get { return _docNo; }
            set { SetProperty(ref _docNo, value, "DocNo"); }
        }

        private global::System.String _docSheet;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_docSheet", Mandatory = true, ServerPrimaryKey = true)]
        public String DocSheet
        {
            get { return _docSheet; }
            set { SetProperty(ref _docSheet, value, "DocSheet"); }
        }

        private global::System.String _docRev;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_docRev", Mandatory = true, ServerPrimaryKey = true)]
        public String DocRev
        {
            get { return _docRev; }
            set { SetProperty(ref _docRev, value, "DocRev"); }
        }

        /// <summary>
        /// Fifth index column; together with FileNo it separates rows that share the same four
        /// document key values.
        /// </summary>
        private global::System.String _docType;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_docType", Mandatory = true, ServerPrimaryKey = true)]
        public String DocType
        {
            get { return _docType; }
            set { SetProperty(ref _docType, value, "DocType"); }
        }

        private global::System.String _fileName;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_fileName")]
        public String FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value, "FileName"); }
        }

        /// <summary>
        /// Nullable Int64 yet marked Mandatory. The C# type allows null, so a new EdmFile has
        /// FileNo null until it is assigned.
        /// </summary>
        private global::System.Int64? _fileNo;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_fileNo", Mandatory = true, ServerPrimaryKey = true)]
        public System.Int64? FileNo
        {
            get { return _fileNo; }
            set { SetProperty(ref _fileNo, value, "FileNo"); }
        }

        /// <summary>
        /// FileType is optional and outside the key, and it is a separate column from DocType.
        /// </summary>
        private global::System.String _fileType;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_fileType")]
        public String FileType
        {
            get { return _fileType; }
            set { SetProperty(ref _fileType, value, "FileType"); }
        }

        /// <summary>
        /// Nullable enum from WelriVio.Data.Sync, so a row may hold no status at all, which is also
        /// the value of a new EdmFile.
        /// </summary>
        private System.Nullable<global::WelriVio.Data.Sync.AttachmentStatus> _attachmentStatus;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_attachmentStatus")]
        public System.Nullable<global::WelriVio.Data.Sync.AttachmentStatus> AttachmentStatus
        {
            get { return _attachmentStatus; }
            set { SetProperty(ref _attachmentStatus, value, "AttachmentStatus"); }
        }

        /// <summary>
        /// Optional string column with no Mandatory flag, so it may be null on any row.
        /// </summary>
        private String _failReason;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_failReason")]
        public string FailReason
        {
            get { return _failReason; }
            set { SetProperty(ref _failReason, value, "FailReason"); }
        }
    }
}
