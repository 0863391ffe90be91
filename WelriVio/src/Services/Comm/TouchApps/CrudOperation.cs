namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// The CrudOperation Enumeration for any UMA element.
    /// </summary>
    public enum CrudOperation
    {
        /// <summary>
        /// Insert operation.
        /// </summary>
        Insert = 0,
        /// <summary>
        /// Update operation.
        /// </summary>
        Update = 1,
        /// <summary>
        /// Delete operation.
        /// </summary>
        Delete = 2,
        /// <summary>
        /// Prepare operation.
        /// </summary>
        Prepare = 3
    }
}
