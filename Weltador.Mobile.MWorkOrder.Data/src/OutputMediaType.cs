/*
 * Four output media, each carrying a digit string one above its ordinal: Printout, 0, carries "1".
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum OutputMediaType
    {
        [ServerValue("1")]
        Printout,
        [ServerValue("2")]
        EMail,
        [ServerValue("3")]
        MailToFax,
        [ServerValue("4")]
        Xml,
    }
}
