/*
 * Maps the system table mobile_user_info, with a unique index on UserId. Its string columns carry
 * per-user settings that AppParameters reads: the sync interval in seconds, the client log level
 * name, and flags set to Y or TRUE.
 */
using WelriVio.Data;

namespace WelriVio.Framework.Data
{
    [Table(Name = "mobile_user_info", System = true)]
    [Index(Name="ix_mobile_user_info", Columns = "UserId", Unique = true)]
    public class UserInfo : RowBase
    {
        [Column(MaxLength = 30)]
        public string UserId { get; set; }

        [Column(MaxLength = 2000)]
        public string UserName { get; set; }

        [Column]
        public string EnableDbViewer { get; set; }

        [Column]
        public string BugReporter { get; set; }

        [Column]
        public string BugReporterSendData { get; set; }

        [Column]
        public string ClientLogLevel { get; set; }

        [Column]
        public string DefaultSyncInt { get; set; }
    }

}
