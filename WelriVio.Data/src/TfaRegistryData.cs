using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data
{
    /// <summary>
    /// Keyed by Secret, so each secret is stored once. Hash, Step and Digits are stored as given,
    /// with no range checks in this class.
    /// </summary>
    [Table(System = true, Name = "tfa_registry_data")]
    public class TfaRegistryData
    {
        /// <summary>
        /// Gets or sets the secret.
        /// </summary>
        [Column(PrimaryKey = true)]
        public string Secret { get; set; }

        /// <summary>
        /// Gets or sets the hash.
        /// </summary>
        [Column]
        public HashMethod Hash { get; set; }

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        [Column]
        public int Step { get; set; }

        /// <summary>
        /// Gets or sets the digits.
        /// </summary>
        [Column]
        public int Digits { get; set; }

        /// <summary>
        /// Gets or sets the PIN.
        /// </summary>
        /// <remarks>Stored in database for further implementing purpose.</remarks>
        [Column]
        public string Pin { get; set; }
    }
}
