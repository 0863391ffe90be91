/*
 * Chooses a DataTemplate by turning an item into a string with ToString and finding the first
 * StateTemplate whose State equals that string exactly. For example, an enum value Loading gives
 * "Loading". The lookup is shared by three paths: the selector overrides, with or without a
 * container, and Convert when the class is used as a binding converter. All three return null for
 * a null item or when no entry matches.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Converters
{
    [ContentProperty(Name = "Templates")]
    public class StateTemplateSelector : DataTemplateSelector, IValueConverter
    {
        #region Data

        public ObservableCollection<StateTemplate> Templates { get; set; }

        #endregion Data

        #region Constructor

        /// <summary>
        /// Initializes a new instance of  the StateTemplateSelector class.
        /// </summary>
        public StateTemplateSelector()
        {
            // Create templates collection
            this.Templates = new ObservableCollection<StateTemplate>();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// The comparison is an exact, case-sensitive string equality. When two entries have the
        /// same State, the earlier one wins.
        /// </summary>
        public DataTemplate SelectTemplate(string state)
        {
            StateTemplate t = Templates.FirstOrDefault(x => x.State == state);
            if (t != null) return t.DataTemplate;
            return null;
        }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            if (item == null) return null;
            string s = item.ToString();
            return SelectTemplate(s);
        }

        /// <summary>
        /// The container is ignored. Selection depends only on the item's string form.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return SelectTemplateCore(item);
        }

        #endregion Methods

        #region Method as a converter

        public object Convert(object value, System.Type targetType, object parameter, string language)
        {
            return SelectTemplateCore(value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, string language)
        {
            throw new System.NotImplementedException();
        }

        #endregion Method as a converter
    }
}
