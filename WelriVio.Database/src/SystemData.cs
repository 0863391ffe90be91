/*
 * Holds one process-wide ISystemData. Each Create call builds a new instance and swaps it into
 * Instance atomically, replacing any earlier one. Instance stays null until Create is first
 * called.
 */
using System.Threading;
using WelriVio.Utility;

namespace WelriVio.Database
{
    public partial class SystemData : ISystemData
    {
        private static ISystemData g_instance;
        public static ISystemData Instance
        {
            get
            {
                return g_instance;
            }
        }
        public static ISystemData Create(ILogger logger)
        {
            var result = new SystemData(logger);
            if (result != null)
            {
                // Interlocked.Exchange publishes the new reference atomically, so concurrent
                // readers of Instance see either the old or the new object.
                Interlocked.Exchange(ref g_instance, result);
            }
            return result;
        }
        protected SystemData(ILogger logger)
        {
        }
    }
}
