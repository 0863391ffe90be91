namespace WelriVio.Utility
{
    /// <summary>
    /// What the user answered to the location permission, as kept in the settings.
    /// </summary>
    public enum LocationPermission
    {
        LocationPermissionNotYetGiven,
    }
}
