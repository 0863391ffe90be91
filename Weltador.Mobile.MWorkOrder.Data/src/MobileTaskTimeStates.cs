/*
 * Six time-record states; Reported is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileTaskTimeStates
    {
        Reported,
        Authorized,
        Transferred,
        Reposted,
        Notapplicable,
        Overtaken
    }
}
