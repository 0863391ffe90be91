/*
 * Wraps one entry of a lookup list: either a domain object or a display string, tagged with a
 * LookupItemType. The type decides which actions (favorite, unfavorite, forget) the entry offers.
 * Changes to the action list are re-raised through ActionsChanged and the "Actions" property
 * notification. A static helper gives a fixed sort order between item types: None, then Favorite,
 * then RecentlyUsed, then Item.
 */
using WelriVio.Localization;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Lists;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace WelriVio.Framework.UI.Lookups
{
    public class LookupItem : ObservableBase
    {
        public enum LookupItemAction
        {
            Favorite,
            Unfavorite,
            Forget
        }
        private bool _isSelected;
        private string _text;

        public UmaImage SelectedImage =>
            IconUtils.Check;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// One shared instance built with type None, so it has no actions; because IsSelected and
        /// Text stay settable, a change made through one reference is seen by every user of None.
        /// </summary>
        public static readonly LookupItem None = new LookupItem(LookupItemType.None, Strings.None);

        public LookupItemType ItemType { get; }

        public event EventHandler ActionsChanged;

        /// <summary>
        /// Only this class's Set…Actions and ClearAllActions methods change the collection; outside
        /// code sees it through the read-only Actions view.
        /// </summary>
        private ObservableCollection<LookupItemAction> _actions = new ObservableCollection<LookupItemAction>();
        public IReadOnlyList<LookupItemAction> Actions => _actions;

        /// <summary>
        /// Set only by the object constructor; the string constructor leaves it null.
        /// </summary>
        public object Item { get; }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Text stays null here, so ToString returns null unless Text is set later.
        /// </summary>
        public LookupItem(LookupItemType type, object item)
        {
            ItemType = type;
            Item = item;

            // Any type without a case here, such as None, starts with an empty action list.
            switch (type)
            {
                case LookupItemType.Favorite:
                    SetFavoriteActions();
                    break;

                case LookupItemType.RecentlyUsed:
                    SetRecentlyUsedActions();
                    break;

                case LookupItemType.Item:
                    SetDefaultActions();
                    break;
            }

            // Subscribing after the switch means the initial actions raise no ActionsChanged
            // event.
            _actions.CollectionChanged += Actions_CollectionChanged;
        }

        public LookupItem(LookupItemType type, string text)
        {
            ItemType = type;
            Text = text;

            switch (type)
            {
                case LookupItemType.Favorite:
                    SetFavoriteActions();
                    break;

                case LookupItemType.RecentlyUsed:
                    SetRecentlyUsedActions();
                    break;

                case LookupItemType.Item:
                    SetDefaultActions();
                    break;
            }

            _actions.CollectionChanged += Actions_CollectionChanged;
        }

        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender passed on is the action collection, not this LookupItem, and the args are
            // the collection-change args.
            ActionsChanged?.Invoke(sender, e);
        }

        public override string ToString() =>
            Text?.ToString();

        /// <summary>
        /// ClearAllActions already raises "Actions" once, so each Set method raises it twice; a
        /// subscribed item also gets a Reset collection change plus one Add per action.
        /// </summary>
        public void SetFavoriteActions()
        {
            ClearAllActions();
            _actions.Add(LookupItemAction.Unfavorite);
            OnPropertyChanged("Actions");
        }

        public void SetRecentlyUsedActions()
        {
            ClearAllActions();
            _actions.Add(LookupItemAction.Favorite);
            // For example, a subscribed item gets three ActionsChanged events here: Reset, Add
            // Favorite, Add Forget.
            _actions.Add(LookupItemAction.Forget);
            OnPropertyChanged("Actions");
        }

        public void SetDefaultActions()
        {
            ClearAllActions();
            _actions.Add(LookupItemAction.Favorite);
            OnPropertyChanged("Actions");
        }

        public void ClearAllActions()
        {
            _actions.Clear();
            OnPropertyChanged("Actions");
        }

        /// <summary>
        /// Orders None first, then Favorite, RecentlyUsed and Item: for example, (Favorite,
        /// RecentlyUsed) gives -1 and (RecentlyUsed, Favorite) gives 1. Equal types give 0.
        /// </summary>
        public static int? TryCompareLookupItemTypes(LookupItemType x, LookupItemType y)
        {
            if (x == LookupItemType.None && y == LookupItemType.Item)
            {
                return -1;
            }
            else if (x == LookupItemType.None && y == LookupItemType.Favorite)
            {
                return -1;
            }
            else if (x == LookupItemType.None && y == LookupItemType.RecentlyUsed)
            {
                return -1;
            }
            else if (x == LookupItemType.None && y == LookupItemType.None)
            {
                return 0;
            }
            else if (x == LookupItemType.Item && y == LookupItemType.None)
            {
                return 1;
            }
            else if (x == LookupItemType.Item && y == LookupItemType.Favorite)
            {
                return 1;
            }
            else if (x == LookupItemType.Item && y == LookupItemType.RecentlyUsed)
            {
                return 1;
            }
            else if (x == LookupItemType.Item && y == LookupItemType.Item)
            {
                return 0;
            }
            else if (x == LookupItemType.Favorite && y == LookupItemType.None)
            {
                return 1;
            }
            else if (x == LookupItemType.Favorite && y == LookupItemType.Item)
            {
                return -1;
            }
            else if (x == LookupItemType.Favorite && y == LookupItemType.RecentlyUsed)
            {
                return -1;
            }
            else if (x == LookupItemType.Favorite && y == LookupItemType.Favorite)
            {
                return 0;
            }
            else if (x == LookupItemType.RecentlyUsed && y == LookupItemType.None)
            {
                return 1;
            }
            else if (x == LookupItemType.RecentlyUsed && y == LookupItemType.Item)
            {
                return -1;
            }
            else if (x == LookupItemType.RecentlyUsed && y == LookupItemType.Favorite)
            {
                return 1;
            }
            else if (x == LookupItemType.RecentlyUsed && y == LookupItemType.RecentlyUsed)
            {
                return 0;
            }
            // Reached for any pair not listed above, so callers need their own fallback when the
            // result is null.
            return null;
        }
    }
}
