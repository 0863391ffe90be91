/*
 * Six user kinds; Unknown is 0, so an unset value reads Unknown.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum UserType
    {
        Unknown,
        FieldService,
        AssetManagement,
        Customer,
        Supplier,
        Warehouse
    }
}
