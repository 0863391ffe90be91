/*
 * FieldService carries "FS" and is 0 here, while UserType.FieldService is 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileUserType
    {
        [ServerValue("FS")]
        FieldService,
        [ServerValue("AM")]
        AssetManagement
    }
}
