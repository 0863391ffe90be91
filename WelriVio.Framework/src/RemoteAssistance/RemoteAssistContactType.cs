/*
 * Two contact kinds, User and Group, numbered 0 and 1 by declaration order.
 */
namespace WelriVio.Framework.RemoteAssistance
{
    public enum RemoteAssistContactType
    {
        User,
        Group
    }
}
