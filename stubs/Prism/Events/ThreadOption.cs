// Stand-in for Prism.Events.ThreadOption (Prism library, not served): where a subscriber is called.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread = 0,
        UIThread,
        BackgroundThread,
    }
}
