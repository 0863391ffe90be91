/*
 * Pairs a database value with its client value, tagged by Lu.
 */
namespace WelriVio.Database {
    public interface ICustomEnumeration {
        /// <summary>
        /// Logical Unit
        /// </summary>
        string Lu { get; }
        string DbValue { get; }
        string ClientValue { get; }
    }
}
