/*
 * Handles a message type by doing nothing at all. OnExecute ignores every argument, so the
 * database, key mappings, transition row and data change set are left untouched.
 */
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using MessageType = WelriVio.Data.Sync.MessageType;
using IClientKeysMapper = WelriVio.AppData.KeyMapping.IClientKeysMapper;

namespace WelriVio.AppData.Messages
{
   internal sealed class DoNothingMessageIn : MessageIn
   {
      public DoNothingMessageIn(MessageType messageType) : base(messageType)
      {
      }

      protected override void OnExecute(FwDataContext ctx, DbCommand command, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, TransitionRow transitionRow, bool isInitializing)
      {
         // Do nothing
      }
   }
}
