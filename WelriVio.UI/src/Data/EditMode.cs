/*
 * Tracks whether a screen is editing and with which buttons, keeping the save and cancel callbacks
 * given by BeginEditing until EndEditing clears them. The trigger methods only run those callbacks
 * and never change the state.
 */
using System;
using System.Threading.Tasks;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Data
{
    public sealed class EditMode : ObservableBase
    {
        public event EventHandler StateChanged;

        public EditModeState State
        {
            get => _state;
            private set
            {
                // IsEditing is refreshed before StateChanged fires, so handlers read a matching
                // value. Setting the same state again, for example with a second BeginEditing,
                // replaces the callbacks but raises nothing.
                if (SetProperty(ref _state, value))
                {
                    IsEditing = value != EditModeState.NotEditing;

                    StateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            private set => SetProperty(ref _isEditing, value);
        }
        
        public void BeginEditing(Func<Task<bool>> onSave, Func<Task> onCancel)
        {
            _onSave = onSave;
            _onCancel = onCancel;
            State = EditModeState.SaveCancel;
        }

        public void BeginEditing(Func<Task<bool>> onDone)
        {
            _onSave = onDone;
            _onCancel = null;
            State = EditModeState.Done;
        }

        /// <summary>
        /// With no save callback this yields false without awaiting anything.
        /// </summary>
        public async Task<bool> TriggerSaveAsync() => _onSave != null && await _onSave();

        public async Task TriggerCancelAsync()
        {
            if (_onCancel != null)
                await _onCancel();
        }

        public async Task<bool> TriggerDoneAsync() => await TriggerSaveAsync();
        
        public void EndEditing()
        {
            _onSave = null;
            _onCancel = null;
            State = EditModeState.NotEditing;
        }
        
        private EditModeState _state;
        private bool _isEditing;
        private Func<Task<bool>> _onSave;
        private Func<Task> _onCancel;
    }
}
