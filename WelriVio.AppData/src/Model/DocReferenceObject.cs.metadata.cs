/*
 * Maps DocReferenceObject to fnd$doc_reference_object. Its unique index spans the four document
 * key columns plus KeyRef and LuName, and all six are flagged mandatory and server primary key.
 * The Relation attribute matches DocClass, DocNo, DocSheet and DocRev to the same-named columns of
 * DocIssue. The ObjConnection attribute points its LuNameColumn and KeyRefColumn settings at the
 * LuName and KeyRef properties, so renaming either property requires updating that attribute.
 * Every setter calls SetProperty with its property name.
 */
using System;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$doc_reference_object", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_doc_reference_object", Unique = true, Columns = "DocClass,DocNo,DocSheet,DocRev,KeyRef,LuName")]
    [global::WelriVio.Data.RelationAttribute(ReferencedRowType = typeof(global::WelriVio.AppData.Model.DocIssue), Columns = "DocClass,DocNo,DocSheet,DocRev", ReferencedColumns = "DocClass,DocNo,DocSheet,DocRev")]
    [global::WelriVio.Data.ObjConnectionAttribute(LuNameColumn = "LuName", KeyRefColumn = "KeyRef")]
    public partial class DocReferenceObject
    {
        /// <summary>
        /// DocClass through DocRev must keep the names listed in the Relation attribute, which
        /// pairs them with the DocIssue columns of the same names.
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
        /// Mandatory server-key column named by KeyRefColumn in the ObjConnection attribute above;
        /// it is the fifth column of the unique index.
        /// </summary>
        private global::System.String _keyRef;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_keyRef", Mandatory = true, ServerPrimaryKey = true)]
        public String KeyRef
        {
            get { return _keyRef; }
            set { SetProperty(ref _keyRef, value, "KeyRef"); }
        }

        /// <summary>
        /// F1KeyRef is not mandatory, not a key and not in the index, so rows may share it or leave
        /// it null.
        /// </summary>
        private global::System.String _f1KeyRef;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_f1KeyRef")]
        public System.String F1KeyRef
        {
            get { return _f1KeyRef; }
            set { SetProperty(ref _f1KeyRef, value, "F1KeyRef"); }
        }

        /// <summary>
        /// Declared after F1KeyRef but listed last in the unique index; LuNameColumn in the
        /// ObjConnection attribute also names it.
        /// </summary>
        private global::System.String _luName;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_luName", Mandatory = true, ServerPrimaryKey = true)]
        public String LuName
        {
            get { return _luName; }
            set { SetProperty(ref _luName, value, "LuName"); }
        }

        private global::System.String _title;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_title")]
        public String Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, "Title"); }
        }

        /// <summary>
        /// Plain string column. The DocumentAccess class holds EDIT, VIEW and ADMIN strings, and
        /// this column's type does not limit it to those values.
        /// </summary>
        private System.String _documentAccess;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_documentAccess")]
        public System.String DocumentAccess
        {
            get { return _documentAccess; }
            set { SetProperty(ref _documentAccess, value, "DocumentAccess"); }
        }

        /// <summary>
        /// Inside this class the simple name DocIssueObjstate resolves to this string property, so
        /// code here that needs the static class of the same name must qualify it with its
        /// namespace.
        /// </summary>
        private System.String _docIssueObjstate;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_docIssueObjstate")]
        public System.String DocIssueObjstate
        {
            get { return _docIssueObjstate; }
            set { SetProperty(ref _docIssueObjstate, value, "DocIssueObjstate"); }
        }

        /// <summary>
        /// OldDocSheet and OldDocRev sit outside the key and index and may be null.
        /// </summary>
        private System.String _oldDocSheet;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_oldDocSheet")]
        public System.String OldDocSheet
        {
            get { return _oldDocSheet; }
            set { SetProperty(ref _oldDocSheet, value, "OldDocSheet"); }
        }

        private System.String _oldDocRev;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_oldDocRev")]
        public System.String OldDocRev
        {
            get { return _oldDocRev; }
            set { SetProperty(ref _oldDocRev, value, "OldDocRev"); }
        }
    }
}
