/*
 * A class with no members; its instances carry no data.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class ObjTechnicalData
    {
    }
}
