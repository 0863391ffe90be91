/*
 * Maps DocIssue to fnd$doc_issue. DocClass, DocNo, DocSheet and DocRev are each mandatory and
 * flagged as server primary key, and the same four columns in the same order make up the unique
 * index. The Relation attributes on DocReferenceObject and EdmFile reference this type through
 * those four column names. Every property has a backing field named in Storage and a setter that
 * calls SetProperty with the property's name.
 */
using System;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$doc_issue", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_doc_issue", Unique = true, Columns = "DocClass,DocNo,DocSheet,DocRev")]
    public partial class DocIssue
    {
        private global::System.String _docClass;

        /// <summary>
        /// First of the four key columns. Renaming any key column here also means updating the
        /// ReferencedColumns lists on DocReferenceObject and EdmFile, which spell these names out
        /// as strings.
        /// </summary>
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

        private global::System.String _title;

        /// <summary>
        /// Title is neither mandatory nor part of the key, so it can be null.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute(Storage = "_title")]
        public String Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, "Title"); }
        }

        /// <summary>
        /// OldDocSheet and OldDocRev are optional strings outside both the key and the unique
        /// index.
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
