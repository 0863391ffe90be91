/*
 * Runs one asynchronous update function so that its calls do not overlap. Each UpdateAsync cancels
 * the token of the update before it and chains the new call to start only after that update ends.
 * _currentUpdate and _currentCancelTokenSource hold the newest link and are shared by UpdateAsync,
 * CancelAsync and WaitAsync.
 */
#region Using directives

using System;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Runs an update function, cancelling any update that is still running
    /// before the next one starts.
    /// </summary>
    public sealed class CancellingUpdater
    {
        /// <summary>
        /// This is changed only around the awaited update function in CallUpdateAsync, so
        /// IsUpdating stays false while a call is waiting its turn.
        /// </summary>
        private int _updatingCount;
        private readonly Func<CancellationToken, Task> _updateFunc;
        private Task _currentUpdate;
        private CancellationTokenSource _currentCancelTokenSource;

        /// <summary>
        /// True while an update function is running.
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                return _updatingCount > 0;
            }
        }

        public CancellingUpdater(Func<CancellationToken, Task> updateFunc)
        {
            if (updateFunc == null)
            {
                throw new ArgumentNullException(nameof(updateFunc));
            }

            _updateFunc = updateFunc;
        }

        /// <summary>
        /// Cancels the running update and starts a new one once it has finished.
        /// </summary>
        public async Task UpdateAsync()
        {
            Task thisUpdate = null;
            // Each call owns its own source, so cancelling one call never touches the token a
            // later call uses.
            CancellationTokenSource thisCancelTokenSource = new CancellationTokenSource();
            try
            {
                if (_currentUpdate != null && _currentCancelTokenSource != null)
                {
                    _currentCancelTokenSource.Cancel();
                    _currentCancelTokenSource = null;
                }

                Task previousUpdate = _currentUpdate;
                if (previousUpdate == null)
                {
                    thisUpdate = CallUpdateAsync(thisCancelTokenSource.Token);
                }
                else
                {
                    // With a synchronization context, such as a UI thread, the next update resumes
                    // on it; otherwise it runs on the current scheduler.
                    TaskScheduler scheduler = SynchronizationContext.Current != null
                        ? TaskScheduler.FromCurrentSynchronizationContext()
                        : TaskScheduler.Current;
                    // ContinueWith runs whether the previous update finished, failed or was
                    // cancelled, and Unwrap turns the resulting Task<Task> into the inner call's
                    // task. For example, while A runs, B cancels A's token and waits. If C arrives
                    // before B starts, C cancels B's token, so B returns without calling the
                    // function and C runs after it.
                    thisUpdate = previousUpdate.ContinueWith(x => CallUpdateAsync(thisCancelTokenSource.Token), scheduler).Unwrap();
                }

                // These are stored before awaiting, so a call made meanwhile finds this update to
                // cancel and chain after.
                _currentUpdate = thisUpdate;
                _currentCancelTokenSource = thisCancelTokenSource;
                await thisUpdate;
            }
            finally
            {
                // The fields are cleared only when no newer call has replaced them.
                if (_currentUpdate == thisUpdate)
                {
                    _currentUpdate = null;
                    _currentCancelTokenSource = null;
                }
            }
        }

        private async Task CallUpdateAsync(CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                _updatingCount++;
                await _updateFunc(cancelToken);
            }
            catch (Exception ex)
            {
                // Cancellation ends quietly, while any other exception reaches the caller awaiting
                // UpdateAsync.
                if (!ex.IsCancelledException())
                {
                    throw;
                }
            }
            finally
            {
                _updatingCount--;
            }
        }

        /// <summary>
        /// Cancels the running update and waits for it to finish.
        /// </summary>
        public async Task CancelAsync()
        {
            try
            {
                Task currentUpdate = _currentUpdate;
                if (currentUpdate != null)
                {
                    if (_currentCancelTokenSource != null)
                    {
                        _currentCancelTokenSource.Cancel();
                    }
                    // With the source cleared, a later UpdateAsync skips the cancel step but still
                    // chains after this update.
                    _currentCancelTokenSource = null;
                    await currentUpdate;
                }
            }
            catch (Exception ex)
            {
                if (!ex.IsCancelledException())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Waits for the running update to finish.
        /// </summary>
        public async Task WaitAsync()
        {
            // This awaits a snapshot, so updates started later are not waited for, and a failure
            // of the awaited update is rethrown here.
            Task currentUpdate = _currentUpdate;
            if (currentUpdate != null)
            {
                await currentUpdate;
            }
        }
    }
}
