/*
 * Maps a four-column lookup table keyed by a unique index on FileType, its only Mandatory column;
 * each setter calls SetProperty only when the new string differs from the stored one.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name = "ix_edm_application", Columns = "FileType", Unique = true)]
    public class EdmApplicationRow : RowBase
    {
        private System.String _description;
        private System.String _documentType;
        private System.String _fileExtention;
        private System.String _fileType;

        public EdmApplicationRow()
            : base()
        {
        }
        
        [Column(Storage="_description")]
        public System.String Description
        {
            get { return _description; }
            set { if (_description != value) SetProperty(ref _description, value);}
        }
        
        [Column(Storage="_documentType")]
        public System.String DocumentType
        {
            get { return _documentType; }
            set { if (_documentType != value) SetProperty(ref _documentType, value);}
        }
        
        [Column(Storage="_fileExtention")]
        public System.String FileExtention
        {
            get { return _fileExtention; }
            set { if (_fileExtention != value) SetProperty(ref _fileExtention, value);}
        }
        
        /// <summary>
        /// Sole unique-index column and Mandatory, yet null on a fresh row; two rows with the same
        /// FileType text break the index, and the comparison is case-sensitive.
        /// </summary>
        [Column(Storage="_fileType", Mandatory=true)]
        public System.String FileType
        {
            get { return _fileType; }
            set { if (_fileType != value) SetProperty(ref _fileType, value);}
        }
    }
}
