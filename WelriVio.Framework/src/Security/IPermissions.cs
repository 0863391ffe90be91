/*
 * Answers permission checks by id and for designer access, and can reload its permission data.
 */
namespace WelriVio.Framework.Security
{
    public interface IPermissions
    {
        bool CanUseDesigner();
        bool IsPermissionAuthorized(string permissionId);
        void ReloadPermissions();
    }
}
