/*
 * WorkOrder 0 and Home 1 are explicit; DefaultScreen follows as 2.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileIntegrationScreen
    {
        WorkOrder = 0,
        Home = 1,
        DefaultScreen
    }
}
