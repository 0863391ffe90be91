/*
 * Streams items from a source sequence into a shared queue on a background task, so callers can
 * pull them in batches. Begin starts the background read once. ReadAsync starts it on demand,
 * waits until enough items are queued or reading ends, and then drains the whole queue into a
 * result that says whether the source is exhausted. The reader and the waiters share the queue,
 * the finished flag and an auto-reset event, which the reader signals after each item and once
 * more when it stops. Cancellation comes from the token passed to Begin or from Dispose, and the
 * code checks for it between steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.UI.Data
{
    public sealed class BackgroundDataLoader<T> : IDataLoader<T>, IDataLoader, IDisposable
    {
        private readonly ConcurrentQueue<T> _bgReadItems = new ConcurrentQueue<T>();
        /// <summary>
        /// Completed when the background read ends: faulted with the source's exception, canceled,
        /// or set to true. ReadAsync checks its Exception to rethrow failures to the caller.
        /// </summary>
        private readonly TaskCompletionSource<bool> _completed = new TaskCompletionSource<bool>();
        /// <summary>
        /// The reader signals this after each enqueued item and once at the end, waking one waiting
        /// loop so it can recheck the queue count and the finished flag.
        /// </summary>
        private readonly AutoResetEvent _resultsCheck = new AutoResetEvent(false);

        private Task<IEnumerable<T>> _source;
        private bool _started;
        private bool _finished;
        private bool _disposed;
        private CancellationToken _cancelToken;

        public bool Started
        {
            get { return _started; }
        }

        public bool IsLoading
        {
            get { return _started && !_finished; }
        }

        public BackgroundDataLoader(IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            // Wrapping the sequence in a completed task lets BackgroundRead treat both
            // constructors alike, and enumeration still happens on the background task.
            _source = Task.FromResult(source);
        }

        public BackgroundDataLoader(Task<IEnumerable<T>> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            _source = source;
        }

        public void Begin(CancellationToken cancelToken)
        {
            if (_started)
            {
                throw new InvalidOperationException("BackgroundReader has already began");
            }

            _started = true;
            _cancelToken = cancelToken;

            // Nothing observes this task, so failures reach callers only through _completed.
            Task.Run(new Action(BackgroundRead));
        }

        public async Task<IDataLoadResult<T>> ReadAsync(int minimumItems)
        {
            if (!_started)
            {
                this.Begin(CancellationToken.None);
            }

            if (this.ShouldCancel())
            {
                return DataLoadResult<T>.Cancelled;
            }

            // With minimumItems of 3 and one queued item, this waits until two more arrive or the
            // source ends. Zero or less skips the wait and returns whatever is already queued.
            await WaitForResults(minimumItems);

            if (this.ShouldCancel())
            {
                return DataLoadResult<T>.Cancelled;
            }

            if (_completed.Task.Exception != null)
            {
                throw _completed.Task.Exception;
            }

            // This is read before draining, so a result is marked complete only if the reader had
            // already stopped. Items enqueued after this point are returned by a later call.
            var completed = _finished;
            List<T> results = new List<T>();
            T item;
            while (_bgReadItems.TryDequeue(out item))
            {
                results.Add(item);
            }
            return new DataLoadResult<T>(results, completed);
        }

        async Task<IDataLoadResult<object>> IDataLoader.ReadAsync(int minimumItems)
        {
            return (IDataLoadResult<object>)(object)await this.ReadAsync(minimumItems);
        }

        private Task WaitForResults(int minimumItems)
        {
            if (minimumItems <= 0)
            {
                return Task.FromResult(true);
            }

            return Task.Run(() =>
            {
                while (_bgReadItems.Count < minimumItems && !_finished)
                {
                    _resultsCheck.WaitOne();
                    if (this.ShouldCancel())
                    {
                        break;
                    }
                }
            });
        }

        private async void BackgroundRead()
        {
            IEnumerable<T> source = null;

            if (!ShouldCancel())
            {
                try
                {
                    // A task that was built but never started has status Created and would never
                    // finish if awaited, so it is started here.
                    if (_source.Status == TaskStatus.Created)
                    {
                        _source.Start();
                    }

                    source = await _source;
                }
                catch (Exception ex)
                {
                    // Finished is set before signalling, so a waiter woken by the event leaves its
                    // loop and ReadAsync then rethrows the stored exception.
                    _finished = true;
                    _completed.SetException(ex);
                    _resultsCheck.Set();
                    return;
                }
            }

            if (!this.ShouldCancel())
            {
                try
                {
                    foreach (T item in source)
                    {
                        if (this.ShouldCancel())
                        {
                            break;
                        }

                        _bgReadItems.Enqueue(item);
                        _resultsCheck.Set();
                    }
                }
                catch (Exception ex)
                {
                    _finished = true;
                    _completed.SetException(ex);
                    _resultsCheck.Set();
                    return;
                }
            }

            // Reached after full enumeration, after a break caused by cancellation, or when
            // cancellation came before reading. In each case the flag ends every wait loop.
            _finished = true;

            if (this.ShouldCancel())
            {
                _completed.SetCanceled();
            }
            else
            {
                _completed.SetResult(true);
            }

            // This final signal wakes a waiter blocked on the event so it sees _finished and
            // returns.
            _resultsCheck.Set();
        }

        private bool ShouldCancel()
        {
            return _disposed || _cancelToken.IsCancellationRequested;
        }

        public void Dispose()
        {
            // This only raises the flag that ShouldCancel checks, so the reader stops at its next
            // check and later reads return Cancelled.
            _disposed = true;
        }
    }
}
