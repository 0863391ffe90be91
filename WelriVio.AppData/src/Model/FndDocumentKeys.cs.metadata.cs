/*
 * Maps FndDocumentKeys to fnd_document_keys with four plain string columns. Unlike the other
 * remote rows here, it declares no table class, primary key or index.
 */
namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd_document_keys")]
    public partial class FndDocumentKeys
    {
        [global::WelriVio.Data.ColumnAttribute()]
        public System.String DocClass { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String DocNo { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String DocSheet { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String DocRev { get; set; }
    }
}
