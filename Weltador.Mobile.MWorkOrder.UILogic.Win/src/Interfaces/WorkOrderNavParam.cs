/*
 * Navigation parameter pairing a page key with an arbitrary value.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public class WorkOrderNavParam
    {
        public object NavParam { get; set; }
        public string PageKey { get; set; }
    }
}
