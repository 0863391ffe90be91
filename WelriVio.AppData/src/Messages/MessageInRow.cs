/*
 * Row of the fnd$message_in table, which its attribute marks with the Fifo table class;
 * SaveMessageIn fills one row per message stored instead of run.
 */
using WelriVio.Data;
using WelriVio.Database;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.AppData.Messages
{
    [Table(Name = "fnd$message_in", Class = MetaTableClass.Fifo)]
    public class MessageInRow
    {
        /// <summary>
        /// Assigned by the database on insert; every other column is copied one to one from
        /// MessageIn.
        /// </summary>
        [Column(AutoIncrement = true, PrimaryKey = true)]
        public long RowId
        {
            get;
            set;
        }

        [Column]
        public long ServerMessageId
        {
            get;
            set;
        }

        [Column]
        public long? ClientRelatedMessageId
        {
            get;
            set;
        }
        
        [Column]
        public MessageType MessageType
        {
            get;
            set;
        }

        [Column]
        public string Message
        {
            get;
            set;
        }

        [Column]
        public long TransactionId
        {
            get;
            set;
        }
    }
}
