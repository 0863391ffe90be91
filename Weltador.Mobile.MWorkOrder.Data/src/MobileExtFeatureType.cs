/*
 * Apk 0, Web 1 and Ee 2 are explicit; the rest continue, All 3 through WELTADORApplication 10.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileExtFeatureType
    {
        Apk = 0,
        Web = 1,
        Ee = 2,
        All,
        Api,
        Deeplink,
        Mobile,
        Path,
        Url,
        WELTADORApp_CallWebMethod,
        WELTADORApplication
    }
}
