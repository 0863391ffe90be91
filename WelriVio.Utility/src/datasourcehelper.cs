#region Using directives

using System;

using WelriVio.Localization;

#endregion

namespace WelriVio.Utility
{
    ///<summary>
    ///DataSourceHelper allows for the dynamic registration of NativeValueToString and
    ///StringToNativeValue.
    ///</summary>
    public sealed class DataSourceHelper
    {
        #region Methods

        /// <summary>
        /// Registers an IDataSourceHelper that contains NativeValueToString and StringToNativeValue.
        /// </summary>
        public static IDataSourceHelper Instance
        {
            get
            {
                // Reading before a helper is registered throws instead of returning null.
                if (g_instance == null)
                {
                    throw new InvalidOperationException(Strings.DataSourceHelperNotInstantiated);
                }

                return g_instance;
            }
            set
            {
                // The helper can be set once per process; a second assignment throws, but
                // assigning null first leaves it unset.
                if (g_instance != null)
                {
                    throw new InvalidOperationException(Strings.DataSourceHelperAlreadyInstantiated);
                }
                g_instance = value;
            }
        }
        #endregion

        private DataSourceHelper()
        {
        }

        private static IDataSourceHelper g_instance = null;
    }
}
