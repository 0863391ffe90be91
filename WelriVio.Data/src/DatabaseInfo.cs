/*
 * Describes a row of the database_info system table. It is keyed by the activated user and holds a
 * mandatory password hash of at most 64 characters, the creation time, the database and app
 * versions, and the sync initialization status.
 */
using System;
using WelriVio.Data.Sync;
using WelriVio.Database;

namespace WelriVio.Data
{
    [Table(System = true, Name = "database_info")]
    public class DatabaseInfo
    {
        [Column(MaxLength = 30, PrimaryKey = true)]
        public string ActivatedUser { get; set; }

        [Column(MaxLength = 64, Mandatory = true)]
        public string PasswordHash { get; set; }

        [Column]
        public DateTime Creation { get; set; }

        /// <summary>
        /// Gets or sets the database version.
        /// </summary>
        [Column(MaxLength = 30, Mandatory = true)]
        public string Version { get; set; }

        [Column(MaxLength = 30)]
        public string AppVersion { get; set; }

        /// <summary>
        /// Database initialize status.
        /// </summary>
        [Column]
        public Data.Sync.InitializeStatus InitializeStatus { get; set; }
    }
}
