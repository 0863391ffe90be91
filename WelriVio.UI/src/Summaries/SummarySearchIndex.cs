/*
 * Precomputes the display strings of a fixed set of items for a summary definition, so a search
 * term can be matched without re-reading bindings on every lookup. The constructor takes the
 * definition's bindable fields. Setting Items reads each field of each item into an index keyed by
 * string. Setting SearchTerm then computes the set of matching items that Match(item) consults.
 * Items must be set before a non-blank SearchTerm, since matching reads the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Summaries
{
  public class SummarySearchIndex
  {
    private readonly SummaryDef _summaryDef;
    /// <summary>
    /// Maps a display string to the items that produced it, each with its position in Items; one
    /// string can come from several items or fields.
    /// </summary>
    private Dictionary<string, Dictionary<object, int>> _index;
    /// <summary>
    /// Null means no filtering, so Match(item) accepts every item.
    /// </summary>
    private HashSet<object> _matchingSearchTerm;
    private string _searchTerm;

    public string SearchTerm
    {
      get { return _searchTerm; }
      set
      {
        if (_searchTerm != value)
        {
          _searchTerm = value;
          // The matching set is recomputed only here; replacing Items afterwards leaves it
          // unchanged until SearchTerm changes.
          UpdateItemsMatchingSearchTerm();
        }
      }
    }

    public IEnumerable<object> Items
    {
      get { return _items; }
      set
      {
        _items = value.ToArray();
        UpdateIndex();
      }
    }

    private object[] _items = new object[0];
    private List<SearchPart> _searchParts = new List<SearchPart>();

    public SummarySearchIndex(SummaryDef summaryDef)
    {
      _summaryDef = summaryDef;

      // Path, converter and parameter are captured now, so later edits to the definition's items
      // do not reach the index.
      foreach (var item in _summaryDef.Items)
      {
        if (item.BindingPath != null)
        {
          _searchParts.Add(new SearchPart { Path = item.BindingPath, Converter = item.Converter, ConverterParameter = item.ConverterParameter });
        }
      }
    }

    private void UpdateIndex()
    {
      var index = new Dictionary<string, Dictionary<object, int>>();

      foreach (var part in _searchParts)
      {
        using (var observer = new PathObserver(part.Path, BindMode.OneTime))
        {
          var itemIndex = 0;

          foreach (var item in _items)
          {
            observer.Source = item;

            object val = observer.Value;

            if (part.Converter != null)
            {
              val = part.Converter.Convert(val, typeof(string), part.ConverterParameter, null);
            }

            if (val != null)
            {
              string valString = val.ToString();

              if (!index.TryGetValue(valString, out var itemPositions))
              {
                itemPositions = new Dictionary<object, int>();
                index.Add(valString, itemPositions);
              }

              // An item whose value is null for this field gets no entry but still advances the
              // counter, so positions stay aligned with Items.
              itemPositions[item] = itemIndex;
            }

            itemIndex++;
          }
        }
      }

      _index = index;
    }

    private void UpdateItemsMatchingSearchTerm()
    {
      if (string.IsNullOrWhiteSpace(_searchTerm))
      {
        _matchingSearchTerm = null;
        return;
      }

      _matchingSearchTerm = GetMatchingItems(_searchTerm);
    }

    public bool Match(object item)
    {
      return (_matchingSearchTerm == null) || _matchingSearchTerm.Contains(item);
    }

    /// <summary>
    /// Check for match with index.
    /// </summary>
    public bool Match(string searchTerm, object item)
    {
      var index = _index;

      if (index == null)
      {
        return _summaryDef.MatchFilter(searchTerm, item);
      }

      // Without an index this falls back to the definition's own filter; with one, the whole term
      // is matched unsplit against each of the item's strings, scanning the full index.
      foreach (var valueEntry in index)
      {
        if (valueEntry.Value.ContainsKey(item))
        {
          if (valueEntry.Key.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    public HashSet<object> GetMatchingItems(string searchTerm)
    {
      if (searchTerm == null)
      {
        throw new ArgumentNullException(nameof(searchTerm));
      }

      var retval = new HashSet<object>();

      // NOTE: We only search for items that match _all_ parts of the searchTerm.
      string[] terms = searchTerm.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

      // Every term must occur in the same indexed string, ignoring case: with key "Oslo Norway",
      // term "nor osl" matches, and all items under that key are added.
      foreach (var kvp in _index.Where(p => terms.All(r => p.Key.ToLower().Contains(r.ToLower()))).ToList())
      {
        foreach (var itemEntry in kvp.Value)
        {
          retval.Add(itemEntry.Key);
        }
      }

      return retval;
    }

    private class SearchPart
    {
      public string Path { get; set; }
      public IBindValueConverter Converter { get; internal set; }
      public object ConverterParameter { get; internal set; }
    }
  }
}
