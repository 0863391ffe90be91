namespace WelriVio.AppData.Permissions
{
    /// <summary>
    /// The grants of the signed-in user for the app's projections.
    /// </summary>
    public interface IAppPermissions
    {
    }
}
