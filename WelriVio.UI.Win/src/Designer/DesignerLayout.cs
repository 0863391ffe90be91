/*
 * Keeps a protected list of arbitrary items and mirrors it into DesignerItem wrappers, which a
 * templated ItemsControl displays. The wrappers are laid out by a DesignerLayoutPanel. Each
 * wrapper carries its item in both Tag and Content, and Tag is the key that every lookup from an
 * item or drag data back to a wrapper relies on. While the designer is active, pressing an item
 * starts a drag through DragDropManager. Drag events over the layout then drive the panel's Begin,
 * Continue and End reorder calls, or a removal when the drop lands on the remove element. Results
 * go to empty virtual hooks (OnItemLocationChanged, UpdateItems, OnRequestRemoveItem,
 * OnItemConfigureRequested) that derived layouts implement.
 */
using WelriVio.UI.Dragging;
using WelriVio.UI.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Designer
{
    /// <summary>
    /// Provides a designer layout where the user can add an item and drag and drop items reorder them.
    /// </summary>
    [TemplatePart(Name = ItemsContainerElementName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = RemoveDesignerItemElementName, Type = typeof(FrameworkElement))]
    [TemplateVisualState(GroupName = DesignerStatesGroupName, Name = DesignerStateNotDesigning)]
    [TemplateVisualState(GroupName = DesignerStatesGroupName, Name = DesignerStateDesigning)]
    [TemplateVisualState(GroupName = RemoveItemStatesGroupName, Name = RemoveItemStateHidden)]
    [TemplateVisualState(GroupName = RemoveItemStatesGroupName, Name = RemoveItemStateInactive)]
    [TemplateVisualState(GroupName = RemoveItemStatesGroupName, Name = RemoveItemStateActive)]
    public abstract class DesignerLayout :
        Control
    {
        #region Constants

        private const string ItemsContainerElementName = nameof(ItemsContainer);
        private const string RemoveDesignerItemElementName = nameof(RemoveDesignerItemElement);

        public const string DesignerStatesGroupName = "DesignerStates";
        public const string DesignerStateNotDesigning = "NotDesigning";
        public const string DesignerStateDesigning = "Designing";

        public const string RemoveItemStatesGroupName = "RemoveItemStates";
        public const string RemoveItemStateHidden = "RemoveHidden";
        public const string RemoveItemStateInactive = "RemoveInactive";
        public const string RemoveItemStateActive = "RemoveActive";

        #endregion

        #region Fields

        /// <summary>
        /// Holds the wrappers in the order they were added, and is the ItemsSource of the
        /// template's container. Only Items_CollectionChanged adds or removes entries.
        /// </summary>
        private readonly ObservableCollection<DesignerItem> _designerItems = new ObservableCollection<DesignerItem>();
        private readonly ObservableCollection<object> _items = new ObservableCollection<object>();

        #endregion

        #region Fields

        /// <summary>
        /// Records the wrapper whose reorder DragEnter started; DragContinue and DragExit only move
        /// the panel when the dragged wrapper is this one.
        /// </summary>
        private FrameworkElement _reorderingElement;
        private ItemsControl _itemsContainer;
        private FrameworkElement _removeDesignerItemElement;

        #endregion

        #region Properties

        internal ItemsControl ItemsContainer
        {
            get { return _itemsContainer; }
            // Detaching the old container's ItemsSource when the template is re-applied keeps two
            // containers from showing the same wrapper collection.
            private set
            {
                if (_itemsContainer != null)
                {
                    _itemsContainer.ItemsSource = null;
                }

                _itemsContainer = value;

                if (_itemsContainer != null)
                {
                    _itemsContainer.ItemsSource = _designerItems;
                }
            }
        }

        internal FrameworkElement RemoveDesignerItemElement
        {
            get { return _removeDesignerItemElement; }
            private set
            {
                // Any element type is accepted. Only a Button gets its caption set, to the
                // localised Remove string.
                _removeDesignerItemElement = value;

                if (_removeDesignerItemElement is Button button)
                {
                    button.Content = LocalisedStrings.Remove;
                }
            }
        }

        internal DesignerLayoutPanel LayoutPanel
        {
            get
            {
                // Null when the template has no container, the panel has not been created yet, or
                // the panel is another type.
                return ItemsContainer?.ItemsPanelRoot as DesignerLayoutPanel;
            }
        }

        /// <summary>
        /// Derived layouts fill this collection. Every add, remove or reset is mirrored into
        /// wrappers through Items_CollectionChanged.
        /// </summary>
        protected ICollection<object> Items
        {
            get { return _items; }
        }

        #region IsDesignerActive
        public static readonly DependencyProperty IsDesignerActiveProperty =
            DependencyProperty.Register(nameof(IsDesignerActive), typeof(bool), typeof(DesignerLayout),
                new PropertyMetadata(false, OnIsDesignerActiveChanged));

        public bool IsDesignerActive
        {
            get { return (bool)GetValue(IsDesignerActiveProperty); }
            set { SetValue(IsDesignerActiveProperty, value); }
        }

        private static void OnIsDesignerActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DesignerLayout)d).OnIsDesignerActiveChanged((bool)e.NewValue);
        }
        #endregion

        #endregion

        #region Constructors

        public DesignerLayout()
        {
            DefaultStyleKey = typeof(DesignerLayout);

            // Subscribing in the constructor, before any item can be added, means no change to the
            // collection goes unmirrored.
            _items.CollectionChanged += Items_CollectionChanged;

            // Registers this layout as a drop target whose drag events all arrive at OnDragEvent.
            DragDropManager.SetDragEventCommand(this, Command.FromMethod<DragDropEventArgs>(OnDragEvent));
        }

        #endregion

        #region Methods

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ItemsContainer = GetTemplateChild(ItemsContainerElementName) as ItemsControl;
            RemoveDesignerItemElement = GetTemplateChild(RemoveDesignerItemElementName) as FrameworkElement;

            // The remove element starts hidden and stays so until a drag moves over the layout.
            _ = VisualStateManager.GoToState(this, RemoveItemStateHidden, true);

            UpdateDesignerState();
        }

        protected virtual void OnIsDesignerActiveChanged(bool isActive)
        {
            UpdateDesignerState();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset carries no OldItems, so every wrapper is unhooked and dropped here. Any
            // NewItems are then handled below as usual.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (DesignerItem designerItem in _designerItems)
                {
                    ClearDesignerItem(designerItem, designerItem.Tag);
                }

                _designerItems.Clear();
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    // Tag holds the item as an object, so == compares references. For example,
                    // removing item A finds the wrapper whose Tag is that same A instance.
                    DesignerItem designerItem = _designerItems.FirstOrDefault(x => x.Tag == item);

                    // If no wrapper matched, there is nothing to remove or clear.
                    if (designerItem != null)
                    {
                        _ = _designerItems.Remove(designerItem);
                        ClearDesignerItem(designerItem, item);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    // An item that already has a wrapper is skipped, so adding the same instance
                    // twice yields one wrapper. A Move carries the item in both OldItems and
                    // NewItems, so its wrapper is removed above and a new one is appended here.
                    DesignerItem designerItem = _designerItems.FirstOrDefault(x => x.Tag == item);

                    if (designerItem == null)
                    {
                        designerItem = CreateDesignerItem();

                        PrepareDesignerItem(designerItem, item);

                        // Always appended, whatever e.NewStartingIndex is, so wrapper order
                        // follows the order of additions rather than positions in Items.
                        _designerItems.Add(designerItem);
                    }
                }
            }
        }

        protected virtual void UpdateDesignerState()
        {
            if (IsDesignerActive)
            {
                _ = VisualStateManager.GoToState(this, DesignerStateDesigning, true);
            }
            else
            {
                _ = VisualStateManager.GoToState(this, DesignerStateNotDesigning, true);
            }
        }

        protected virtual DesignerItem CreateDesignerItem()
        {
            // Derived layouts can override this to supply a DesignerItem subclass;
            // PrepareDesignerItem is applied to whatever it returns.
            return new DesignerItem();
        }

        protected virtual void PrepareDesignerItem(DesignerItem designerItem, object item)
        {
            // Tag is set first because DesignerItemFromDragDropData, ClearDesignerItem on reset
            // and the removal lookup all find wrappers through it.
            designerItem.Tag = item;

            DragDropManager.AddDragRequestedHandler(designerItem, OnDragRequested);
            designerItem.ConfigureRequested += Item_ConfigureRequested;

            designerItem.Content = item;

            // A default binding is one-way, so toggling the layout's IsDesignerActive flips every
            // wrapper's designer state and configure button.
            Binding binding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("IsDesignerActive")
            };

            designerItem.SetBinding(DesignerItem.IsDesignerActiveProperty, binding);
        }

        /// <summary>
        /// Undoes the handler hookups and the IsDesignerActive binding so a removed wrapper no
        /// longer follows the layout. Tag and Content are left as they are.
        /// </summary>
        protected virtual void ClearDesignerItem(DesignerItem designerItem, object item)
        {
            DragDropManager.RemoveDragRequestedHandler(designerItem);
            designerItem.ConfigureRequested -= Item_ConfigureRequested;

            designerItem.ClearValue(DesignerItem.IsDesignerActiveProperty);
        }

        private void OnDragRequested(UIElement element, PointerRoutedEventArgs e)
        {
            // Presses outside designer mode start no drag.
            if (IsDesignerActive)
            {
                DesignerItem designerItem = (DesignerItem)element;

                object dragDropData = ItemToDragDropData(designerItem.Tag);

                // Returning null from ItemToDragDropData lets a derived layout keep a given item
                // from being dragged.
                if (dragDropData != null)
                {
                    DragDropItem dragDropItem = new DragDropItem(dragDropData);

                    // TransformToVisual(null) maps into window coordinates, so this is the item's
                    // bottom-right corner on screen. For example, an untransformed item at (100,
                    // 50) sized 200 by 80 gives (300, 130).
                    Point dragElementOffset = designerItem.TransformToVisual(null).TransformPoint(new Point(
                        designerItem.ActualWidth, designerItem.ActualHeight));

                    DragDropManager.BeginDrag(element, dragDropItem, e, dragElementOffset);
                }
            }
        }

        private void OnDragEvent(DragDropEventArgs args)
        {
            if (!IsDesignerActive)
            {
                // Rejecting the drag here keeps drops from reaching this layout outside designer
                // mode.
                args.Accept = false;

                return;
            }

            // The direct cast throws if the template has no container or its panel is not a
            // DesignerLayoutPanel, so both are required once dragging is possible.
            DesignerLayoutPanel superGrid = (DesignerLayoutPanel)ItemsContainer.ItemsPanelRoot;

            Point dragPosition = args.PointerArgs.GetCurrentPoint(superGrid).Position;

            switch (args.EventType)
            {
                case DragDropEventType.DragEnter:
                    // Unknown data yields null, and Contains(null) is false, so only a drag of one
                    // of this layout's own wrappers is accepted.
                    DesignerItem draggedDesignerItem = DesignerItemFromDragDropData(args.Item.Data);

                    if (_designerItems.Contains(draggedDesignerItem))
                    {
                        args.Accept = true;

                        _reorderingElement = draggedDesignerItem;

                        superGrid.BeginReorder(draggedDesignerItem, dragPosition);
                    }
                    break;
                case DragDropEventType.DragContinue:
                    draggedDesignerItem = DesignerItemFromDragDropData(args.Item.Data);

                    if (draggedDesignerItem != null && draggedDesignerItem == _reorderingElement)
                    {
                        superGrid.ContinueReorder(dragPosition);
                    }

                    // The remove element's state is refreshed on every move, so it lights up only
                    // while the pointer is over it.
                    bool isPointerOverRemoveElement = IsPointerOverRemoveDesignerItemElement(args.PointerArgs);

                    _ = VisualStateManager.GoToState(this, isPointerOverRemoveElement
                        ? RemoveItemStateActive
                        : RemoveItemStateInactive, true);

                    break;
                case DragDropEventType.DragExit:
                    draggedDesignerItem = DesignerItemFromDragDropData(args.Item.Data);

                    if (draggedDesignerItem != null && draggedDesignerItem == _reorderingElement)
                    {
                        _ = superGrid.EndReorder(dragPosition);
                    }

                    _ = VisualStateManager.GoToState(this, RemoveItemStateHidden, true);
                    break;
                case DragDropEventType.Drop:
                    draggedDesignerItem = DesignerItemFromDragDropData(args.Item.Data);

                    if (draggedDesignerItem != null)
                    {
                        // The Active state is applied before the hit test so the element is tested
                        // as it appears in that state, and then it is hidden whatever the result.
                        _ = VisualStateManager.GoToState(this, RemoveItemStateActive, true);

                        bool isPointerInDeleteZone = IsPointerOverRemoveDesignerItemElement(args.PointerArgs);

                        _ = VisualStateManager.GoToState(this, RemoveItemStateHidden, true);

                        if (isPointerInDeleteZone)
                        {
                            // Removal is only requested here. The wrapper goes away only if the
                            // derived layout removes the item from Items.
                            OnRequestRemoveItem(draggedDesignerItem, draggedDesignerItem.Content);
                        }
                        else
                        {
                            // Reorder is restarted at the drop point, so the result does not
                            // depend on whether DragExit already ended the earlier reorder.
                            superGrid.BeginReorder(draggedDesignerItem, dragPosition);

                            IEnumerable<Tuple<UIElement, int, int>> items = superGrid.EndReorder(dragPosition);

                            foreach (Tuple<UIElement, int, int> item in items)
                            {
                                if (item.Item1 is DesignerItem designerItem)
                                {
                                    // In each tuple, the element is followed by its new row and
                                    // then its column, as passed to OnItemLocationChanged.
                                    OnItemLocationChanged(designerItem, designerItem.Content, item.Item2, item.Item3);
                                }
                            }

                            // UpdateItems runs once per drop, and only when the panel reported at
                            // least one moved element.
                            if (items.Any())
                            {
                                UpdateItems();
                            }
                        }
                    }

                    break;

                default:
                    break;
            }
        }

        protected virtual bool IsPointerOverRemoveDesignerItemElement(PointerRoutedEventArgs args)
        {
            if (RemoveDesignerItemElement == null)
            {
                return false;
            }

            // The pointer is taken relative to the window content to give host coordinates, and
            // the search is limited to the remove element's subtree. Any element found therefore
            // means the pointer is over it.
            IEnumerable<UIElement> hitTestResult = VisualTreeHelper.FindElementsInHostCoordinates(
                args.GetCurrentPoint(Window.Current.Content).Position,
                RemoveDesignerItemElement);

            return hitTestResult.Any();
        }

        /// <summary>
        /// Must be paired with ItemFromDragDropData: a drag is only recognised when that method
        /// turns this value back into the very same item instance.
        /// </summary>
        protected virtual object ItemToDragDropData(object item)
        {
            return item;
        }

        private DesignerItem DesignerItemFromDragDropData(object dragDropItem)
        {
            object item = ItemFromDragDropData(dragDropItem);

            // Null data, or an item with no wrapper, gives null, which each drag case treats as
            // not one of this layout's items.
            return item == null ? null : _designerItems.FirstOrDefault(x => x.Tag == item);
        }

        protected virtual object ItemFromDragDropData(object dragDropItem)
        {
            return dragDropItem;
        }

        private void Item_ConfigureRequested(object sender, EventArgs e)
        {
            if (sender is DesignerItem designerItem)
            {
                // Passes the wrapper's Content, which PrepareDesignerItem set to the original
                // item.
                OnItemConfigureRequested(designerItem, designerItem.Content);
            }
        }

        /// <summary>
        /// The base does nothing; derived layouts use it to store each item's new row and column
        /// after a drop.
        /// </summary>
        protected virtual void OnItemLocationChanged(DesignerItem designerItem, object item, int row, int column)
        {
        }

        protected virtual void OnItemConfigureRequested(DesignerItem designerItem, object item)
        {
        }

        /// <summary>
        /// The base does nothing, so without an override a drop on the remove element changes
        /// nothing.
        /// </summary>
        protected virtual void OnRequestRemoveItem(DesignerItem designerItem, object item)
        {
        }

        protected virtual void UpdateItems()
        {
        }

        #endregion
    }
}
