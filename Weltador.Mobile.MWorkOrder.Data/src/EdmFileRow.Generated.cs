/*
 * Maps a file record keyed by a six-column unique index: the five Mandatory strings DocClass,
 * DocNo, DocRev, DocSheet and DocType, plus the numeric FileNo. FileName is the only column
 * outside the index, and every setter skips SetProperty when the value is unchanged.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name = "ix_edm_file", Columns = "DocClass, DocNo, DocRev, DocSheet, DocType, FileNo", Unique = true)]
    public class EdmFileRow : RowBase
    {
        private System.String _docClass;
        private System.String _docNo;
        private System.String _docRev;
        private System.String _docSheet;
        private System.String _docType;
        private System.String _fileName;
        /// <summary>
        /// Non-nullable Double that is not Mandatory, so a new row holds 0 and enters the unique
        /// index with that value; two files under the same five string keys that are both left at 0
        /// collide.
        /// </summary>
        private System.Double _fileNo;

        public EdmFileRow()
            : base()
        {
        }
        
        [Column(Storage="_docClass", Mandatory=true)]
        public System.String DocClass
        {
            get { return _docClass; }
            set { if (_docClass != value) SetProperty(ref _docClass, value);}
        }
        
        [Column(Storage="_docNo", Mandatory=true)]
        public System.String DocNo
        {
            get { return _docNo; }
            set { if (_docNo != value) SetProperty(ref _docNo, value);}
        }
        
        [Column(Storage="_docRev", Mandatory=true)]
        public System.String DocRev
        {
            get { return _docRev; }
            set { if (_docRev != value) SetProperty(ref _docRev, value);}
        }
        
        [Column(Storage="_docSheet", Mandatory=true)]
        public System.String DocSheet
        {
            get { return _docSheet; }
            set { if (_docSheet != value) SetProperty(ref _docSheet, value);}
        }
        
        [Column(Storage="_docType", Mandatory=true)]
        public System.String DocType
        {
            get { return _docType; }
            set { if (_docType != value) SetProperty(ref _docType, value);}
        }
        
        [Column(Storage="_fileName")]
        public System.String FileName
        {
            get { return _fileName; }
            set { if (_fileName != value) SetProperty(ref _fileName, value);}
        }
        
        [Column(Storage="_fileNo")]
        public System.Double FileNo
        {
            get { return _fileNo; }
            // Plain double comparison: 1 over 1.0 is no change, while NaN over NaN still calls
            // SetProperty.
            set { if (_fileNo != value) SetProperty(ref _fileNo, value);}
        }
    }
}
