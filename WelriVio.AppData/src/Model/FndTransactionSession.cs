using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// A transaction session opened by a procedure; at most one is open at a time.
    /// </summary>
    [Table(Name = "fnd$transaction_session", System = true)]
    public class FndTransactionSession
    {
        [Column(PrimaryKey = true)]
        public string SessionId { get; set; }

        [Column]
        public bool IsOpen { get; set; }
    }
}
