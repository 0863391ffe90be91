/*
 * Enumerates the two origins, Object and WorkTask, for new work.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
    public enum NewWorkFrom
    {
        Object,
        WorkTask
    }
}
