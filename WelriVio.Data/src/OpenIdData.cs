using WelriVio.Database;

namespace WelriVio.Data
{
    /// <summary>
    /// Keyed by Username, so at most one set of tokens is held per user. The token columns set no
    /// maximum length.
    /// </summary>
    [Table(System = true, Name = "open_id_data")]
    public class OpenIdData
    {
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        [Column(PrimaryKey = true)]
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the IPI.
        /// </summary>
        [Column]
        public string Ipi { get; set; }

        /// <summary>
        /// Gets or sets the refresh token.
        /// </summary>
        [Column]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        [Column]
        public string AccessToken { get; set; }
        /// <summary>
        /// Gets or sets the id token.
        /// </summary>
        [Column]
        public string IdToken { get; set; }

    }
}
