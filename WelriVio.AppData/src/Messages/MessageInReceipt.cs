/*
 * Maps the fnd$message_in_receipt system table, whose single column MessageId is its primary key.
 */
using WelriVio.Data;

namespace WelriVio.AppData.Messages
{
    [Table(Name = "fnd$message_in_receipt", System = true)]
    public class MessageInReceipt
    {
        [Column(PrimaryKey = true)]
        public long MessageId
        {
            get;
            set;
        }
    }
}
