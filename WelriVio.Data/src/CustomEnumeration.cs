using WelriVio.Database;

namespace WelriVio.Data
{
    /// <summary>
    /// Provides values for client enumerations.
    /// </summary>
    /// <remarks>The data is stored at the database.</remarks>
    /// <seealso cref="WelriVio.Database.ICustomEnumeration" />
	[Table(System = true, Name = "app_enumeration_values")]
    public class CustomEnumeration : ICustomEnumeration
    {
        /// <summary>
        /// Gets or sets the logical unit.
        /// </summary>
        [Column(MaxLength = 30, PrimaryKey = true)]
        public string Lu { get; set; }

        /// <summary>
        /// Gets or sets the value that is used for server storage.
        /// </summary>
        /// <remarks>The value must match one of the <see cref="ClientValue"/> values specified as <see cref="Enumeration"/>.<see cref="CustomField.Enumeration"/> for this Lu.
        /// </remarks>
        [Column(MaxLength = 2000, Mandatory = true, PrimaryKey = true)]
        public string DbValue { get; set; }
        
        /// <summary>
        /// Gets or sets the value for the client. This value is presented to the end-user in the default view
        /// of a client UI control.
        /// </summary>
        [Column(MaxLength = 2000, Mandatory = true)]
        public string ClientValue { get; set; }

        /// <summary>
        /// Gets or sets the name of the enumeration on client.
        /// </summary>
        /// <value>
        /// The enumeration name.
        /// </value>
        [Column]
        public string Enumeration { get; set; }
    }
}
