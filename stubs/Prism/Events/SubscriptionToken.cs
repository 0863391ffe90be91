// Stand-in for Prism.Events.SubscriptionToken (Prism library, not served): names one subscription for Unsubscribe.
namespace Prism.Events
{
    public sealed class SubscriptionToken
    {
        internal SubscriptionToken()
        {
        }
    }
}
