/*
 * Maps EdmApplication to fnd$edm_application. FileType is the sole mandatory, server-primary-key
 * column and the only unique index column, so each file type has at most one row. Properties use
 * named backing fields and SetProperty.
 */
using System;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$edm_application", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_edm_application", Columns = "FileType", Unique = true)]
    public partial class EdmApplication
    {
        private global::System.String _description;

        /// <summary>
        /// The only column here with a MaxLength, capping Description at 250 characters.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute(Storage = "_description", MaxLength = 250)]
        public String Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        private global::System.String _documentType;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_documentType")]
        public String DocumentType
        {
            get { return _documentType; }
            set { SetProperty(ref _documentType, value, "DocumentType"); }
        }

        private global::System.String _fileExtention;

        /// <summary>
        /// The field and property are spelled FileExtention, and the Storage string and the
        /// SetProperty name must keep that exact spelling to match.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute(Storage = "_fileExtention")]
        public String FileExtention
        {
            get { return _fileExtention; }
            set { SetProperty(ref _fileExtention, value, "FileExtention"); }
        }

        private global::System.String _fileType;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_fileType", Mandatory = true, ServerPrimaryKey = true)]
        public String FileType
        {
            get { return _fileType; }
            set { SetProperty(ref _fileType, value, "FileType"); }
        }
    }
}
