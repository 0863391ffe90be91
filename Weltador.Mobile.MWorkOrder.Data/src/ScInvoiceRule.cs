/*
 * Two invoice rules; Prior is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum ScInvoiceRule
    {
        Prior,
        Post
    }
}
