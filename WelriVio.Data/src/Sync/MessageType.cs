/*
 * Lists the kinds of sync message. The last three names are aliases with the same values as
 * INITREQUIRED, INITENDED and INITFAILED, so they compare equal to them.
 */
namespace WelriVio.Data.Sync
{
    public enum MessageType
    {
        INSERT,
        UPDATE,
        DELETE,
        INITSTARTED,
        INITDATA,
        INITENDED,
        INITFAILED,
        INITREQUIRED,
        PERFORM,
        OTHER,
        PRIMARY_KEY_UPDATE,
        METADATA_REFRESHED,
        TRANENDED,
        ACTION,
        BOUND_ACTION,
        CheckData,
        SyncNowRequired,
        InitRequired = INITREQUIRED,
        InitDataEnded = INITENDED,
        InitFailed = INITFAILED
    }
}
