/*
 * Counts nested update scopes with an interlocked counter and raises PropertyChanged for
 * IsUpdating only when the first scope opens or the last one closes. A state can be chained to a
 * parent through ParentState, which subscribes to the parent's IsAnythingUpdatingChanged event.
 * BeginUpdating, EndUpdating and a parent's event all run CheckIsAnythingUpdating. That method
 * compares against the last reported value and raises only when it flips, so the change spreads
 * down the chain to child states.
 */
using System;
using System.Threading;

namespace WelriVio.UI.Observables
{
    /// <summary>
    /// Counts running updates. IsUpdating is true while any BeginUpdating scope is open;
    /// IsAnythingUpdating also counts the parent state, so a child reports its parent's work.
    /// </summary>
    public sealed class UpdatingState : ObservableBase
    {
        private int _count;
        private UpdatingState _parentState;
        /// <summary>
        /// The last IsAnythingUpdating value reported; it starts false, so a new state under an
        /// idle parent raises nothing until work begins.
        /// </summary>
        private bool _lastIsAnythingUpdating;

        public event EventHandler IsAnythingUpdatingChanged;

        public bool IsUpdating => Volatile.Read(ref _count) > 0;

        /// <summary>
        /// Walks the whole parent chain on each read rather than using a cached value.
        /// </summary>
        public bool IsAnythingUpdating => IsUpdating || (_parentState?.IsAnythingUpdating ?? false);

        public UpdatingState ParentState
        {
            get => _parentState;
            set
            {
                if (ReferenceEquals(_parentState, value))
                {
                    return;
                }

                if (_parentState != null)
                {
                    _parentState.IsAnythingUpdatingChanged -= Parent_IsAnythingUpdatingChanged;
                }

                _parentState = value;
                if (_parentState != null)
                {
                    _parentState.IsAnythingUpdatingChanged += Parent_IsAnythingUpdatingChanged;
                }

                OnPropertyChanged(nameof(ParentState));
                // Attaching to a busy parent, or leaving one, can flip IsAnythingUpdating without
                // any change to the count, so it is checked here.
                CheckIsAnythingUpdating();
            }
        }

        /// <summary>
        /// Starts an update that lasts until the returned scope is disposed.
        /// </summary>
        public IDisposable BeginUpdating()
        {
            // Only the step from 0 to 1 raises IsUpdating: with two nested scopes it is raised on
            // the first begin and on the last end only.
            if (Interlocked.Increment(ref _count) == 1)
            {
                OnPropertyChanged(nameof(IsUpdating));
            }

            // Runs on every begin; CheckIsAnythingUpdating itself filters out calls that change
            // nothing.
            CheckIsAnythingUpdating();
            return new Scope(this);
        }

        private void EndUpdating()
        {
            if (Interlocked.Decrement(ref _count) == 0)
            {
                OnPropertyChanged(nameof(IsUpdating));
            }

            CheckIsAnythingUpdating();
        }

        private void Parent_IsAnythingUpdatingChanged(object sender, EventArgs e)
        {
            CheckIsAnythingUpdating();
        }

        private void CheckIsAnythingUpdating()
        {
            var isAnythingUpdating = IsAnythingUpdating;
            if (_lastIsAnythingUpdating != isAnythingUpdating)
            {
                _lastIsAnythingUpdating = isAnythingUpdating;
                // The event is what child states listen to, so raising it makes each child
                // re-check its own value in turn.
                OnPropertyChanged(nameof(IsAnythingUpdating));
                IsAnythingUpdatingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private sealed class Scope : IDisposable
        {
            private UpdatingState _owner;

            public Scope(UpdatingState owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // A scope ends its update once, however often it is disposed.
                Interlocked.Exchange(ref _owner, null)?.EndUpdating();
            }
        }
    }
}
