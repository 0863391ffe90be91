namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// The MethodType Enumeration for UMA actions.
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// Bound Function operation.
        /// </summary>
        BoundFunction = 0,
        /// <summary>
        /// Bound Action operation.
        /// </summary>
        BoundAction = 1,
        /// <summary>
        /// Action operation.
        /// </summary>
        Action = 2,
        /// <summary>
        /// The function operation.
        /// </summary>
        Function = 3
    }
}
