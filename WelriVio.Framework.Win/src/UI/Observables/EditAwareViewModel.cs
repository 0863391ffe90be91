/*
 * Coordinates editing across screens that share an editing group name through Prism events. When a
 * screen gains unsaved changes, it publishes a disable event carrying its own id, and every other
 * active screen in the same group stops allowing edits. When its changes clear, it publishes an
 * enable event that unlocks the whole group. Screens listen only while active, subscribing and
 * unsubscribing as IsActive changes, and a screen that gains changes while locked throws.
 */
using WelriVio.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Unity;
using Prism.Events;
using System;
using System.Reflection;
using Windows.UI.Xaml.Controls;

namespace WelriVio.Framework.UI.Observables
{
    public class EditAwareViewModel : ViewModel
    {
        public bool HasChanges
        {
            get { return _hasChanges; }
            // The new value is stored and announced before OnHasChangesChanged runs, so if that
            // throws for a locked screen the flag has already changed.
            protected set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    OnPropertyChanged(nameof(HasChanges));
                    OnHasChangesChanged();
                }
            }
        }

        public bool IsEditingAllowed
        {
            get { return _isEditingAllowed; }
            private set
            {
                if (_isEditingAllowed != value)
                {
                    _isEditingAllowed = value;
                    OnPropertyChanged(() => IsEditingAllowed);
                    OnIsEditingAllowedChanged();
                }
            }
        }

        protected string EditingGroup
        {
            get { return _editingGroup; }
            set
            {
                if (_editingGroup != value)
                {
                    _editingGroup = value;
                    OnPropertyChanged(() => EditingGroup);
                }
            }
        }

        public IEventAggregator EventAggregator => _eventAggregator;

        /// <summary>
        /// The id this screen's lock messages carry, so a subclass that publishes or handles them
        /// itself can tell its own.
        /// </summary>
        protected Guid ScreenId => _screenId;

        /// <summary>
        /// Unity injects this only when a logger is registered, otherwise it stays null.
        /// </summary>
        [OptionalDependency]
        public override ILogger Logger { get; set; }

        public EditAwareViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        protected virtual void OnHasChangesChanged()
        {
            // Without an aggregator the screen neither publishes events nor checks the lock.
            if (_eventAggregator != null)
            {
                if (HasChanges)
                {
                    if (!IsEditingAllowed)
                    {
                        throw new InvalidOperationException("Screen is locked and cannot be edited");
                    }

                    var e = new DisableEditingGroupEvent
                    {
                        Group = EditingGroup,
                        ScreenId = _screenId
                    };

                    _eventAggregator.GetEvent<DisableEditingGroupEvent>().Publish(e);
                }
                else
                {
                    // The enable event carries no screen id, so every screen in the group,
                    // including this one, becomes editable again.
                    var e = new EnableEditingGroupEvent
                    {
                        Group = EditingGroup
                    };

                    _eventAggregator.GetEvent<EnableEditingGroupEvent>().Publish(e);
                }
            }
        }

        protected virtual void OnIsEditingAllowedChanged()
        {
        }

        private void OnDisableEditingGroup(DisableEditingGroupEvent obj)
        {
            // The screen id check keeps a screen from locking itself with its own disable event.
            if (obj.Group == EditingGroup)
                if (obj.ScreenId != _screenId)
                    IsEditingAllowed = false;
        }

        private void OnEnableEditingGroup(EnableEditingGroupEvent obj)
        {
            if (obj.Group == EditingGroup)
                IsEditingAllowed = true;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Subscriptions exist only while active; lock events published while a screen is
            // inactive are missed, so IsEditingAllowed keeps the value it had on deactivation.
            if (IsActive)
            {
                if (_eventAggregator != null)
                {
                    _eventAggregator.GetEvent<EnableEditingGroupEvent>().Subscribe(OnEnableEditingGroup);
                    _eventAggregator.GetEvent<DisableEditingGroupEvent>().Subscribe(OnDisableEditingGroup);
                }
            }
            else
            {
                if (_eventAggregator != null)
                {
                    _eventAggregator.GetEvent<EnableEditingGroupEvent>().Unsubscribe(OnEnableEditingGroup);
                    _eventAggregator.GetEvent<DisableEditingGroupEvent>().Unsubscribe(OnDisableEditingGroup);
                }
            }
        }

        private bool _isEditingAllowed = true;
        private bool _hasChanges;
        /// <summary>
        /// Each instance starts in its own random group, so screens coordinate only after a
        /// subclass assigns them the same EditingGroup.
        /// </summary>
        private string _editingGroup = Guid.NewGuid().ToString();
        private readonly Guid _screenId = Guid.NewGuid();

        private readonly IEventAggregator _eventAggregator;
    }

    /// <summary>
    /// The event type doubles as its own payload: GetEvent returns the shared event, and Publish
    /// sends a fresh instance filled with the group.
    /// </summary>
    public class EnableEditingGroupEvent : PubSubEvent<EnableEditingGroupEvent>
    {
        public string Group { get; set; }

        public EnableEditingGroupEvent()
        {
        }
    }

    public class DisableEditingGroupEvent : PubSubEvent<DisableEditingGroupEvent>
    {
        public string Group { get; set; }
        public Guid ScreenId { get; set; }

        public DisableEditingGroupEvent()
        {
        }
    }
}
