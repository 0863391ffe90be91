using WelriVio.Database;

namespace WelriVio.Data.Transitions
{
    /// <summary>
    /// The composite key of TableName and ClientKeys allows one ServerKeys value per client key of
    /// a table.
    /// </summary>
    [Table(System = true, Name = "client_keys_map")]
    public class ClientKeysMap
    {
        [Column(PrimaryKey = true)]
        public string TableName { get; set; }

        [Column(PrimaryKey = true)]
        public string ClientKeys { get; set; }

        /// <summary>
        /// This field is exception. It can hold the enum old name at version upgrades. At that time 'ClientKeys' field is without '{}'.
        /// Otherwise the value format is "'pk1Name' = 'pk1Value', 'pk2Name' = 'pk2Value', ... ".
        /// </summary>
        [Column]
        public string ServerKeys { get; set; }
    }
}
