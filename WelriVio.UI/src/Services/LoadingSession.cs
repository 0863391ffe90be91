/*
 * Tracks one loading operation. Finishing runs the supplied stop action once, cancelling signals
 * CancellationToken once, and either path raises Ended. Disposing counts as finishing, so a using
 * block ends the loading.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace WelriVio.UI.Services
{
  [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "No need for more.")]
  public sealed class LoadingSession : IDisposable
  {
    private readonly CancellationTokenSource _cts = new CancellationTokenSource();

    private Action _stopLoadingAction;

    public event EventHandler Ended;

    public LoadingSession(Action stopLoadingAction)
    {
      _stopLoadingAction = stopLoadingAction;
    }

    public CancellationToken CancellationToken
    {
      get { return _cts.Token; }
    }

    public void LoadingFinished()
    {
      if (_stopLoadingAction != null)
      {
        _stopLoadingAction();
        _stopLoadingAction = null;
        FireEnded();
      }
    }

    /// <summary>
    /// Does not run the stop action; only LoadingFinished or Dispose does.
    /// </summary>
    public void RequestCancel()
    {
      if (!_cts.IsCancellationRequested)
      {
        _cts.Cancel();
        FireEnded();
      }
    }

    /// <summary>
    /// Detaches all current handlers before invoking them, so a handler subscribed once runs at
    /// most once even if both finishing and cancelling happen.
    /// </summary>
    private void FireEnded()
    {
      var ev = Ended;
      Ended = null;
      if (ev != null)
      {
        ev(this, EventArgs.Empty);
      }
    }

    void IDisposable.Dispose()
    {
      LoadingFinished();
    }
  }
}
