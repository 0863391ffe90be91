/*
 * Wraps a transition row for list display. Its table name, failure flag and detail text are
 * computed once in the constructor and don't follow later changes to the row. The detail text maps
 * the sync state to a localized string.
 */
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Localization;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Lists
{
  public class TransitionItem : ObservableBase
  {
    public TransitionRow TransitionRow { get; }

    public string TableName { get; }

    public bool IsFailing { get; }

    public string Detail { get; }


    public TransitionItem(TransitionRow transitionRow, IMetaModel metaModel)
    {
      TransitionRow = transitionRow;
      TableName = TransitionData.GetTransitionName(transitionRow, metaModel);
      IsFailing = transitionRow.SyncState == SyncState.Failed;
      Detail = GetDetailText(transitionRow);
    }

    private string GetDetailText(TransitionRow transitionRow)
    {
      switch (transitionRow.SyncState)
      {
        // Acknowledged and plain sent rows both read as sent.
        case SyncState.SentAcknowledged:
        case SyncState.Sent:
          return Strings.Sent;

        case SyncState.Failed:
          // With an empty message, the row shows the plain failed text; otherwise the message is
          // inserted into the FailedMessage format.
          return string.IsNullOrEmpty(transitionRow.ErrorMessage) ? Strings.Failed : string.Format(Strings.FailedMessage, transitionRow.ErrorMessage);

        case SyncState.Unsent:
        // Unsent rows, and any state not listed, show as waiting.
        default:
          return Strings.Waiting;
      }
    }
  }
}
