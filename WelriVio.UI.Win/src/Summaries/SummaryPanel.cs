/*
 * Renders a SummaryDef as a set of elements, one per SummaryDefItem, each made from ItemTemplate
 * and shown in an ItemsControl taken from the control template. The panel owns the element
 * collection and keeps it in step with the definition: a change of SummaryDef, of ItemTemplate or
 * of the definition's item collection reconciles it, reusing elements already made for the same
 * item. Each element's DataContext is bound through a per-item wrapper that converts the value at
 * the item's binding path and stores the result. Items with row zero or less can be shown bold,
 * and a new panel data context reorders the definition's items by column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Summaries
{
    [TemplatePart(Name = ItemsContainerElementName, Type = typeof(ItemsControl))]
    public sealed class SummaryPanel : Control
    {
        #region Visual tree elements

        private const string ItemsContainerElementName = "ItemsContainer";

        #endregion

        #region Fields

        /// <summary>
        /// Created once and handed to whatever ItemsContainer the current template supplies, so
        /// elements survive a template re-application.
        /// </summary>
        private readonly ObservableCollection<FrameworkElement> _items;
        private ItemsControl _itemsContainer;

        internal ItemsControl ItemsContainer
        {
            get { return _itemsContainer; }
            private set
            {
                // The previous container is detached so one element collection is never the source
                // of two ItemsControls.
                if (_itemsContainer != null)
                {
                    _itemsContainer.ItemsSource = null;
                }

                _itemsContainer = value;

                if (_itemsContainer != null)
                {
                    _itemsContainer.ItemsSource = _items;
                }
            }
        }

        #endregion

        /// <summary>
        /// Styled by the default style keyed to this type (Themes/Generic.xaml); the element
        /// collection is made once and the handlers are attached for the panel's lifetime.
        /// </summary>
        public SummaryPanel()
        {
            DefaultStyleKey = typeof(SummaryPanel);
            _items = new ObservableCollection<FrameworkElement>();
            SizeChanged += SummaryPanel_SizeChanged;
            DataContextChanged += SummaryPanel_DataContextChanged;
        }

        #region Properties, events and dependency properties.

        #region ItemTemplate Dependency Property

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(SummaryPanel),
                new PropertyMetadata(null,
                    OnItemTemplateChanged));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// A null template clears all elements through UpdateItems.
        /// </summary>
        private static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SummaryPanel)d;

            panel.UpdateItems();
        }

        #endregion
        
        #region SummaryDef Dependency Property

        public static readonly DependencyProperty SummaryDefProperty =
            DependencyProperty.Register(
                "SummaryDef", typeof(SummaryDef), typeof(SummaryPanel),
                new PropertyMetadata(null, OnSummaryDefChanged));

        public SummaryDef SummaryDef
        {
            get { return (SummaryDef)GetValue(SummaryDefProperty); }
            set { SetValue(SummaryDefProperty, value); }
        }

        private static void OnSummaryDefChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timeline = (SummaryPanel)d;

            timeline.OnSummaryDefChanged((SummaryDef)e.OldValue, (SummaryDef)e.NewValue);
        }

        #endregion

        #region IsFirstRowBold Dependency Property

        public static readonly DependencyProperty IsFirstRowBoldProperty =
            DependencyProperty.Register(
                "IsFirstRowBold", typeof(bool), typeof(SummaryPanel),
                new PropertyMetadata(true));

        public bool IsFirstRowBold
        {
            get { return (bool)GetValue(IsFirstRowBoldProperty); }
            set { SetValue(IsFirstRowBoldProperty, value); }
        }

        #endregion

        /// <summary>
        /// Clips drawing to the panel's current bounds, recomputed on every size change, so content
        /// larger than the panel is not drawn outside it.
        /// </summary>
        private void SummaryPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var geometry = new RectangleGeometry();
            geometry.Rect = new Windows.Foundation.Rect(0, 0, ActualWidth, ActualHeight);
            Clip = geometry;
        }

        #endregion
        #region Methods

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without an element of this name and type leaves ItemsContainer null;
            // elements are then kept but not shown.
            ItemsContainer = GetTemplateChild(ItemsContainerElementName) as ItemsControl;
        }

        private void OnSummaryDefChanged(SummaryDef oldValue, SummaryDef newValue)
        {
            if (oldValue != null)
            {
                // The weak subscription keeps a long-lived SummaryDef from holding the panel
                // alive; the old definition's handler is removed so a replaced definition no
                // longer triggers updates.
                WeakEventManager.RemoveHandler<ObservableCollection<SummaryDefItem>, NotifyCollectionChangedEventArgs>(oldValue.Items,
                    "CollectionChanged", OnSummaryDefItemsCollectionChanged);
            }

            if (newValue != null)
            {
                WeakEventManager.AddHandler<ObservableCollection<SummaryDefItem>, NotifyCollectionChangedEventArgs>(newValue.Items,
                    "CollectionChanged", OnSummaryDefItemsCollectionChanged);
            }

            UpdateItems();
        }

        private void SummaryPanel_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Clearing the data context blanks each element's shown value but keeps the elements;
            // the cast holds because CreateContainerFor binds every DataContext to a
            // SummaryItemValue.
            if (args.NewValue == null)
            {
                foreach (var element in _items)
                {
                    ((SummaryItemValue)element.DataContext).Value = null;
                }
            }
            // A templated row can get its item before its SummaryDef binding has been applied.
            else if (SummaryDef != null)
            {
                ReorderSummaryDefItems();
            }
        }

        private void ReorderSummaryDefItems()
        {
            // OrderBy is stable, so items with equal Column keep their relative order. Example:
            // columns 2, 0, 1 become 0, 1, 2 and the collection is rewritten; already sorted items
            // are left untouched, avoiding needless change notifications.
            var newCollection = new ObservableCollection<SummaryDefItem>(SummaryDef.Items.OrderBy(p => p.Column));
            if (!newCollection.SequenceEqual(SummaryDef.Items))
            {
                // Clear and each Add raise CollectionChanged, so UpdateItems runs once per step:
                // the clear removes every element, and the adds rebuild them in sorted order.
                SummaryDef.Items.Clear();
                foreach (var item in newCollection)
                {
                    SummaryDef.Items.Add(item);
                }
            }
        }

        private void OnSummaryDefItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateItems();
        }

        private void UpdateItems()
        {
            // Without a definition or a template nothing can be built, so all elements are
            // dropped.
            if (SummaryDef == null || ItemTemplate == null)
            {
                _items.Clear();
                return;
            }

            // Every current element starts as a removal candidate; each one matched to an item
            // below is taken out, leaving only elements whose item is gone.
            var existingItems = new HashSet<FrameworkElement>(_items);

            foreach (var item in SummaryDef.Items)
            {
                // Matching is by item reference, found by a linear scan of the elements for each
                // item.
                var element = _items.FirstOrDefault(x => ((SummaryItemValue)x.DataContext).SummaryDefItem == item);

                if (element == null)
                {
                    // New elements are appended, so existing ones keep their positions rather than
                    // following the definition's order.
                    element = CreateContainerFor(item);
                    _items.Add(element);
                }
                else
                {
                    existingItems.Remove(element);
                }
            }

            foreach (var item in existingItems)
            {
                _items.Remove(item);
            }
        }

        private FrameworkElement CreateContainerFor(SummaryDefItem item)
        {
            // The template's root must be a FrameworkElement or the cast throws.
            var container = (FrameworkElement)ItemTemplate.LoadContent();
            var converter = new SummaryItemValue(item);
            // With no Source, the path is resolved against the data context the element inherits
            // from the panel. Converter, TargetNullValue and FallbackValue are all the wrapper, so
            // the element's DataContext is the SummaryItemValue in each case.
            var binding = new Binding
            {
                Path = new PropertyPath(item.BindingPath),
                Converter = converter,
                TargetNullValue = converter,
                FallbackValue = converter
            };

            container.SetBinding(FrameworkElement.DataContextProperty, binding);

            if (IsFirstRowBold)
            {
                // Handle first row - make it as a header
                if (container is Control containerAsControl)
                {
                    containerAsControl.SetBinding(Control.FontWeightProperty, new Binding
                    {
                        Path = new PropertyPath("SummaryDefItem.Row"),
                        Converter = new BoldHeaderValueConverter()
                    });
                }
                else if (container is TextBlock containerAsTextBlock)
                {
                    containerAsTextBlock.SetBinding(TextBlock.FontWeightProperty, new Binding
                    {
                        Path = new PropertyPath("SummaryDefItem.Row"),
                        Converter = new BoldHeaderValueConverter()
                    });
                }
            }

            return container;
        }

        #endregion
        #region Nested types

        // Used as DataContext for the individual controls in the panel.
        private class SummaryItemValue : ObservableBase, IValueConverter
        {
            /// <summary>
            /// A zero-width space, non-empty so bindings keep working yet invisible when shown.
            /// </summary>
            private const string FallBackValue = "\u200B";
            private SummaryDefItem _summaryDefItem;
            private object _value;

            public SummaryDefItem SummaryDefItem
            {
                get => _summaryDefItem;

                set
                {
                    if (_summaryDefItem != value)
                    {
                        _summaryDefItem = value;
                        OnPropertyChanged(nameof(SummaryDefItem));
                    }
                }
            }

            public object Value
            {
                get => _value;
                set
                {
                    if (_value != value)
                    {
                        _value = value;
                        OnPropertyChanged(nameof(Value));
                    }
                }
            }

            public SummaryItemValue(SummaryDefItem item)
            {
                _summaryDefItem = item;
            }

            /// <summary>
            /// Runs the item's own converter with the item's parameter rather than the binding's,
            /// stores the result in Value and returns the wrapper itself, which becomes the
            /// element's DataContext so a template can bind to Value and SummaryDefItem.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, string language)
            {
                if (this.SummaryDefItem.Converter != null)
                {
                    value = this.SummaryDefItem.Converter.Convert(value, targetType,
                        this.SummaryDefItem.ConverterParameter, language);
                }
                if (value == null)
                {
                    // A "empty" value does in itself not cause FallbackValue to be used,
                    // but it can "block" the FontWeightProperty binding from working.
                    value = FallBackValue;
                }

                //update the local value.
                Value = value;

                return this;
            }

            public object ConvertBack(object value, Type targetType, object parameter, string language)
            {
                throw new NotImplementedException();
            }
        }

        private class BoldHeaderValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, string language)
            {
                if (value is int intValue)
                {
                    // Example: Row 0 or any negative row gives Bold, Row 1 gives Normal; a non-int
                    // value is Normal.
                    return intValue <=0 ? FontWeights.Bold : FontWeights.Normal;
                }

                return FontWeights.Normal;
            }

            public object ConvertBack(object value, Type targetType, object parameter, string language)
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
