/*
 * Keeps a list control's selection and a bindable ObservableCollection in step, and reports clicks
 * to a command. Item clicks edit the collection, and the collection's CollectionChanged events are
 * pushed onto the list's SelectedItem or SelectedItems. Assigning a new collection moves that
 * subscription to it and copies its whole contents into the list. After each click, the command
 * receives the updated collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Behaviors
{
    public class MultiSelectBehavior : UILogic.Win.BaseClasses.BehaviorBase<ListViewBase>
    {
        /// <summary>
        /// Every assignment, including the constructor's, runs OnSelectedItemsChanged, so the
        /// current collection is always the one subscribed to.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(ObservableCollection<object>), typeof(MultiSelectBehavior), new PropertyMetadata(null, OnSelectedItemsChanged));

        public MultiSelectBehavior()
        {
            // The metadata default is null, so this gives each instance its own empty collection,
            // subscribed through the change callback.
            SelectedItems = new ObservableCollection<object>();
        }

        public ObservableCollection<object> SelectedItems
        {
            get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        private static void OnSelectedItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((MultiSelectBehavior)sender).OnSelectedItemsChanged((ObservableCollection<object>)args.OldValue, (ObservableCollection<object>)args.NewValue);
        }

        /// <summary>
        /// Receives the whole SelectedItems collection after each click has updated it; a null
        /// command is skipped.
        /// </summary>
        public static readonly DependencyProperty OnUpdateSelectedItemsProperty =
            DependencyProperty.RegisterAttached("OnUpdateSelectedItems", typeof(ICommand), typeof(MultiSelectBehavior), new PropertyMetadata(null));

        public ICommand OnUpdateSelectedItems
        {
            get => (ICommand)GetValue(OnUpdateSelectedItemsProperty);
            set => SetValue(OnUpdateSelectedItemsProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.ItemClick += AssociatedObject_ItemClick;
        }

        /// <summary>
        /// The click changes only the collection; the list follows through the CollectionChanged
        /// events handled in SelectedItemsChanged.
        /// </summary>
        private void AssociatedObject_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (SelectedItems != null)
            {
                // In single mode a click replaces the selection: with A selected, clicking B
                // clears the collection (list selection becomes null), then adds B (list selects
                // B).
                if (AssociatedObject.SelectionMode == ListViewSelectionMode.Single)
                {
                    SelectedItems.Clear();
                    SelectedItems.Add(e.ClickedItem);
                }
                else
                {
                    // In other modes a click toggles: clicking an item already in the collection
                    // removes it, clicking any other item adds it.
                    if (SelectedItems.Contains(e.ClickedItem))
                    {
                        SelectedItems.Remove(e.ClickedItem);
                    }
                    else
                    {
                        SelectedItems.Add(e.ClickedItem);
                    }
                }

                OnUpdateSelectedItems?.Execute(SelectedItems);
            }
        }

        /// <summary>
        /// Unsubscribing the old collection stops it from driving the list once it has been
        /// replaced.
        /// </summary>
        private void OnSelectedItemsChanged(ObservableCollection<object> oldValue, ObservableCollection<object> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= SelectedItemsChanged;
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += SelectedItemsChanged;
            }

            // With no attached list, only the subscription is updated.
            var listViewBase = AssociatedObject;
            if (listViewBase == null)
            {
                return;
            }

            // Full resync from the new collection: single mode takes its first item, or null when
            // it is null or empty.
            if (listViewBase.SelectionMode == ListViewSelectionMode.Single)
            {
                listViewBase.SelectedItem = SelectedItems?.FirstOrDefault();
            }
            else
            {
                listViewBase.SelectedItems.Clear();
                foreach (var item in SelectedItems ?? Enumerable.Empty<object>())
                {
                    listViewBase.SelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Applies each collection change to the list incrementally instead of copying the whole
        /// collection again.
        /// </summary>
        private void SelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var listViewBase = AssociatedObject;
            if (listViewBase == null)
            {
                return;
            }

            if (listViewBase.SelectionMode == ListViewSelectionMode.Single)
            {
                listViewBase.SelectedItem = SelectedItems.FirstOrDefault();
            }
            else
            {
                // Clear on an ObservableCollection raises Reset with no OldItems, so the list has
                // to be emptied explicitly here.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    listViewBase.SelectedItems.Clear();
                }

                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        // The Contains checks skip items that are already removed or already
                        // selected, so the list's selection holds no duplicates.
                        if (item != null && listViewBase.SelectedItems.Contains(item))
                        {
                            listViewBase.SelectedItems.Remove(item);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item != null && !listViewBase.SelectedItems.Contains(item))
                        {
                            listViewBase.SelectedItems.Add(item);
                        }
                    }
                }
            }
        }
    }
}
