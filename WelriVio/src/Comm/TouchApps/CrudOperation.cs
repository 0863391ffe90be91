namespace WelriVio.Comm.TouchApps
{
    /// <summary>
    /// Represents possible CRUD operations at metadata standard
    /// </summary>
    public enum CrudOperation
    {
        /// <summary>
        /// Insert new entity
        /// </summary>
        Insert = 0,
        /// <summary>
        /// Update entity
        /// </summary>
        Update = 1,
        /// <summary>
        /// Delete entity
        /// </summary>
        Delete = 2,
        /// <summary>
        /// Prepare new entity
        /// </summary>
        Prepare = 3
    }
}
