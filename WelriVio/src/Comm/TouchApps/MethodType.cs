using System;

namespace WelriVio.Comm.TouchApps
{
    /// <summary>
    /// Represents all metadata standard possible TouchApps methodtypes.
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// Represent a bound function
        /// </summary>
        BoundFunction = 0,
        /// <summary>
        /// Represent a bound action
        /// </summary>
        BoundAction = 1,
        /// <summary>
        /// Represent a action
        /// </summary>
        Action = 2,
        /// <summary>
        /// Represent a function
        /// </summary>
        Function = 3
    }
}
