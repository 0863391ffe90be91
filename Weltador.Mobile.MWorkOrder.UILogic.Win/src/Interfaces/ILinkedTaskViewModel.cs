/*
 * Empty interface with no base; implementers gain only this type name.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ILinkedTaskViewModel
    {
    }
}
