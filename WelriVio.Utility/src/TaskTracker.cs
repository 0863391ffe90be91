using System;
using System.Threading.Tasks;

namespace WelriVio.Utility
{
    /// <summary>
    /// TaskTracker is used to track tasks to await.
    /// Usage:
    /// TaskTracker myTaskTracker = new TaskTracker();
    /// myTaskTracker.Add(YourTask);
    /// await myTaskTracker.WaitForCompletion();
    /// </summary>
    public sealed class TaskTracker
    {
        private readonly object _lock = new object();
        private Task _latestTask;

        /// <summary>
        /// Add method requires a valid Task as parameter.
        /// </summary>
        /// <param name="task"></param>
        public void Add(Task task)
        {
            lock(_lock)
            {
                if (_latestTask == null)
                {
                    _latestTask = task;
                    _latestTask.ContinueWith(Cleanup);
                }
                else
                {
                    // WhenAll folds each new task in, so the tracked task ends only after every
                    // added task and faults if any of them faults.
                    _latestTask = Task.WhenAll(_latestTask, task);
                    _latestTask.ContinueWith(Cleanup);
                }
            }
        }

        private void Cleanup(Task task)
        {
            lock(_lock)
            {
                // Continuations of older, replaced tasks must not clear the field; only the newest
                // combined task resets it.
                if (ReferenceEquals(task, _latestTask))
                {
                    _latestTask = null;
                }
            }
        }
        /// <summary>
        /// Async method that waits task to complete.
        /// </summary>
        /// <returns></returns>
        public async Task WaitForCompletion()
        {
            Task task;
            // Re-reads the field after each await, since tasks added meanwhile replace it with a
            // newer combination.
            while( (task = _latestTask) != null)
            {
                await task;
            }
        }
    }
}
