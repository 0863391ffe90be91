/*
 * A base control for lists that hands each clicked item to a separate data object. It exposes the
 * header, empty-list text, item template and template selector as dependency properties. When the
 * template is applied, it finds the ListViewBase named ListViewElement. A click writes the item
 * into ListData's SelectedItem through a two-way path binding. Derived controls read ListViewBase
 * only after calling base.OnApplyTemplate, which sets it.
 */
using WelriVio.UI.Observables;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace WelriVio.UI.Lists
{
    [TemplatePart(Name = ListViewElementName, Type = typeof(ListViewBase))]
    public abstract class ListDataControlBase : Control
	{
        /// <summary>
        /// GetTemplateChild looks the list up by this name, so the control template must give its
        /// ListViewBase exactly this name.
        /// </summary>
        protected const string ListViewElementName = "ListViewElement";

        public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register( nameof( Header ), typeof( string ), typeof( ListDataControlBase ), new PropertyMetadata( null ) );
		
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
		
        /// <summary>
        /// Typed as object so any data object fits. On each click it becomes the Source of a path
        /// binding to its SelectedItem.
        /// </summary>
        public static readonly DependencyProperty ListDataProperty =
			DependencyProperty.Register( nameof( ListData ), typeof( object ), typeof( ListDataControlBase ), new PropertyMetadata( null ) );

        public object ListData
        {
            get { return GetValue(ListDataProperty); }
            set { SetValue(ListDataProperty, value); }
        }

        #region NoItemsText
        
        public static readonly DependencyProperty NoItemsTextProperty =
			DependencyProperty.Register( nameof( NoItemsText ), typeof( string ), typeof( ListDataControlBase ), new PropertyMetadata( null ) );

        public string NoItemsText
        {
            get { return (string)GetValue(NoItemsTextProperty); }
            set { SetValue(NoItemsTextProperty, value); }
        }
        #endregion

        #region ItemTemplate
        public static readonly DependencyProperty ItemTemplateProperty =
			DependencyProperty.Register( nameof( ItemTemplate ), typeof( DataTemplate ), typeof( ListDataControlBase ), new PropertyMetadata( null ) );

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        #endregion

        #region ItemTemplateSelector
        public static readonly DependencyProperty ItemTemplateSelectorProperty =
			DependencyProperty.Register( nameof( ItemTemplateSelector ), typeof( DataTemplateSelector ), typeof( ListDataControlBase ), new PropertyMetadata( null ) );

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }
        #endregion

        /// <summary>
        /// Null before the template is applied, or when the template has no ListViewBase of that
        /// name, so derived classes check it before use.
        /// </summary>
        protected ListViewBase ListViewBase { get; private set; }

        /// <summary>
        /// The old list is detached before the new one is looked up. Reapplying the template
        /// therefore never leaves a click handler on a discarded list or adds a second one.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (ListViewBase != null)
                ListViewBase.ItemClick -= ListView_ItemClick;

            ListViewBase = GetTemplateChild(ListViewElementName) as ListViewBase;

            if (ListViewBase != null)
                ListViewBase.ItemClick += ListView_ItemClick;
        }

        private void ListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Without ListData the click is ignored and SelectionMode is left unchanged.
            if (ListData != null)
            {
				// Binding by path lets ListData be any object with a SelectedItem property, not
				// one fixed type.
				var observer = new PathObserver( nameof( ListDataBase<object>.SelectedItem ), BindMode.TwoWay ) { Source = ListData };

				// The list needs a selection mode before the item can appear selected.
				ListViewBase.SelectionMode = ListViewSelectionMode.Single;

				// Writes the clicked item into ListData.SelectedItem. Reading Value back on the
				// next check shows what ListData kept.
				observer.Value = e.ClickedItem;

				// If ListData refused or cleared the value, selection is turned off so no row
				// stays highlighted.
				if ( observer.Value == null )
					ListViewBase.SelectionMode = ListViewSelectionMode.None;

                // Releases the binding to ListData; a new observer is made for each click.
                observer.Dispose();
            }
        }
    }
}
