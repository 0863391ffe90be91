/*
 * Four keep or return choices; Keep is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileKeepReturn
    {
        Keep,
        Return,
        ReturnNew,
        No
    }
}
