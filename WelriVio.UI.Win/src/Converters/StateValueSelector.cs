/*
 * Maps a bound value to an object by comparing the value's ToString result with the State of each
 * StateValue in Values. The first entry that matches exactly supplies the result, and null is
 * returned when nothing matches. Because Values is the content property, entries can be listed
 * directly inside the converter in markup.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace WelriVio.UI.Converters
{
    [ContentProperty(Name = "Values")]
    public class StateValueSelector : IValueConverter
    {
        #region Data

        public ObservableCollection<StateValue> Values { get; set; }

        #endregion Data

        #region Constructor

        /// <summary>
        /// Initializes a new instance of  the StateValueSelector class.
        /// </summary>
        public StateValueSelector()
        {
            this.Values = new ObservableCollection<StateValue>();
        }

        #endregion Constructor

        #region Methods

        public object Convert(object value, System.Type targetType, object parameter, string language)
        {
            // A null input becomes a null state. It then matches an entry whose State was left
            // unset, because null equals null.
            string state = value == null ? null : value.ToString();
            StateValue v = Values.FirstOrDefault(x => x.State == state);
            if (v != null) return v.Value;
            else return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, string language)
        {
            throw new System.NotImplementedException();
        }

        #endregion Methods
    }
    #region StateValue

    /// <summary>
    /// Value is the content property, so the value can be written as the element's content.
    /// </summary>
    [ContentProperty(Name = "Value")]
    public class StateValue
    {
        public string State { get; set; }

        // can be any object, Visibility, multi-value strings, int
        public object Value { get; set; }
    }

    #endregion StateValue
}
