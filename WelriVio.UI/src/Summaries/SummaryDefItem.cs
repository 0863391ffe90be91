/*
 * Describes one field of a summary as an observable object: a binding path with an optional
 * converter for its value, how its label is shown, and its row, column and line limit. Each setter
 * raises a change notification only when the stored value differs. MatchFilter and GetDisplayValue
 * both read the field from a data object through a one-time PathObserver, apply the converter and
 * turn the result into a string: one to filter, the other to display. Only members marked
 * DataMember take part in data-contract serialization.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.UI.Summaries
{
  /// <summary>
  /// Definition of a single item in a summary item.
  /// </summary>
  [DataContract]
  public class SummaryDefItem : ObservableBase
  {
    /// <summary>
    /// A null or empty label makes the Label getter build its text from Name.
    /// </summary>
    private string _label = string.Empty;
    private string _name = string.Empty;
    private string _id;
    private LabelLocation _labelLocation;
    private string _bindingPath = string.Empty;
    private ItemGroup _group;
    private IBindValueConverter _converter;
    private object _converterParameter;
    private int _row = -1;
    private int _column = -1;
    private int _maxLines = 1;

    [DataMember]
    public string Id
    {
      get { return _id; }
      set
      {
        if (_id != value)
        {
          _id = value;
          OnPropertyChanged(nameof(Id));
        }
      }
    }

    [DataMember]
    public LabelLocation LabelLocation
    {
      get { return _labelLocation; }
      set
      {
        if (_labelLocation != value)
        {
          _labelLocation = value;
          OnPropertyChanged(nameof(LabelLocation));
        }
      }
    }

    /// <summary>
    /// Label to show. 
    /// </summary>
    /// <remarks>
    /// If Label is not set or is empty, label will default show field name.
    /// If Label is set, it is shown exactly like that.
    /// </remarks>
    [DataMember]
    public string Label
    {
      get
      {
        if (!string.IsNullOrEmpty(_label))
        {
          return _label;
        }
        // Fallback formats Strings.Label with the current Name in the current culture; setting
        // Label back to null or empty restores this fallback.
        return string.Format(CultureInfo.CurrentCulture, Strings.Label, Name);
      }
      set
      {
        if (_label != value)
        {
          _label = value;
          OnPropertyChanged(nameof(Label));
        }
      }
    }

    [DataMember]
    public string Name
    {
      get { return _name; }
      set
      {
        if (_name != value)
        {
          _name = value;
          OnPropertyChanged(nameof(Name));
          // While Label is derived from Name, a Name change also changes Label, so views bound to
          // Label are told to refresh.
          if (string.IsNullOrEmpty(_label))
          {
            OnPropertyChanged(nameof(Label));
          }
        }
      }
    }

    [DataMember]
    public ItemGroup Group
    {
      get { return _group; }
      set
      {
        // Compares references, not content, so assigning an equal but distinct group still raises
        // a change.
        if (!ReferenceEquals(_group, value))
        {
          _group = value;
          OnPropertyChanged(nameof(Group));
        }
      }
    }

    /// <summary>
    /// Not a DataMember, so it is left out of serialization; the same holds for Converter,
    /// ConverterParameter, Row, Column and MaxLines.
    /// </summary>
    public string BindingPath
    {
      get { return _bindingPath; }
      set
      {
        if (_bindingPath != value)
        {
          _bindingPath = value;
          OnPropertyChanged(nameof(BindingPath));
        }
      }
    }

    /// <summary>
    /// Converter to adapt bound value for display in UI.
    /// </summary>
    /// <remarks>
    /// This is not peristed.
    /// </remarks>
    public IBindValueConverter Converter
    {
      get { return _converter; }
      set
      {
        if (!ReferenceEquals(_converter, value))
        {
          _converter = value;
          OnPropertyChanged(nameof(Converter));
        }
      }
    }

    public object ConverterParameter
    {
      get { return _converterParameter; }
      set
      {
        // This is an object comparison, so two boxed copies of the same value count as different
        // and raise a change.
        if (_converterParameter != value)
        {
          _converterParameter = value;
          OnPropertyChanged(nameof(ConverterParameter));
        }
      }
    }

    /// <summary>
    /// Set binding path from an expression, e.g. "SetBinding(() => MyProperty)".
    /// </summary>
    public void SetBinding<T>(Expression<Func<T>> propertyExpression)
    {
      BindingPath = Path(propertyExpression);
    }

    public int Row
    {
      get { return _row; }
      set
      {
        if (_row != value)
        {
          _row = value;
          OnPropertyChanged(nameof(Row));
        }
      }
    }

    public int Column
    {
      get { return _column; }
      set
      {
        if (_column != value)
        {
          _column = value;
          OnPropertyChanged(nameof(Column));
        }
      }
    }

    public int MaxLines
    {
      get { return _maxLines; }
      set
      {
        if (_maxLines != value)
        {
          _maxLines = value;
          OnPropertyChanged(nameof(MaxLines));
        }
      }
    }

    /// <summary>
    /// Check if dataITem matches filter.
    /// </summary>
    /// <param name="filter">Filter.</param>
    /// <param name="dataContext">The data item.</param>
    /// <returns>True if match, false otherwise.</returns>
    public bool MatchFilter(string filter, object dataContext)
    {
      // A null path or data object never matches; after that, a null or empty filter matches
      // anything.
      if (BindingPath == null || dataContext == null)
      {
        return false;
      }

      if (string.IsNullOrEmpty(filter))
      {
        return true;
      }

      // A OneTime observer reads the bound value once from dataContext, and the using block
      // disposes it when done.
      using (var observer = new PathObserver(BindingPath, BindMode.OneTime) { Source = dataContext })
      {
        object val = observer.Value;

        if (Converter != null)
        {
          // The converter is asked for a string, but its result still goes through ToString, and a
          // null result fails the match.
          val = Converter.Convert(val, typeof(string), ConverterParameter, null);
        }

        var valString = val == null ? null : val.ToString();
        if (valString == null)
        {
          return false;
        }

        // Every space-separated term must occur in the value, ignoring case: filter "ab  cd"
        // against "Abcd" gives terms "ab" and "cd", both found, so true; "ab x" fails on "x".
        string[] terms = filter.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        bool allMatch = true;

        foreach (string term in terms)
        {
          if (valString.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) < 0)
          {
            allMatch = false;
          }
        }

        if (allMatch)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns a string that shows the contents of the definition item.
    /// </summary>
    /// <param name="dataContext">Data context.</param>
    /// <returns>String.</returns>
    public string GetDisplayValue(object dataContext)
    {
      // Same value read as MatchFilter but without filtering; null when there is no path, no data
      // object, or the converted value is null.
      if (BindingPath == null || dataContext == null)
      {
        return null;
      }

      using (var observer = new PathObserver(BindingPath, BindMode.OneTime) { Source = dataContext })
      {
        object val = observer.Value;

        if (Converter != null)
        {
          val = Converter.Convert(val, typeof(string), ConverterParameter, null);
        }

        return val == null ? null : val.ToString();
      }
    }
  }
}
