using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.UI.Lists;

namespace WelriVio.UI.Summaries
{
  /// <summary>
  /// Base class for data to display in a ListBox with SummaryItemDefComboBox.
  /// </summary>
  public abstract class SummaryListData<T> : ListDataBase<T>
    where T : class
  {
    private SummaryDef _itemSummaryDef;
    private SummarySearchIndex _searchIndex;

    /// <summary>
    /// The definition of items in this list; used by SearchTerm.
    /// </summary>
    /// <remarks>
    /// If this is not set, GetSummaryDefForItem() should be overridden to compute the value for each item.
    /// </remarks>
    public SummaryDef ItemSummaryDef
    {
      get { return _itemSummaryDef; }
      set
      {
        if (_itemSummaryDef != value)
        {
          _itemSummaryDef = value;
          _searchIndex = null;
          OnPropertyChanged(() => ItemSummaryDef);
        }
      }
    }

    protected override Task OnUpdateAsync(bool continueUpdate, CancellationToken cancelToken)
    {
      // Dropping the index on every update makes the next search rebuild it from the new items
      // instead of using stale values.
      _searchIndex = null;

      return base.OnUpdateAsync(continueUpdate, cancelToken);
    }

    protected override bool OnMatchSearchTerm(T item)
    {
      var summaryDef = GetSummaryDefForItem(item);

      return OnMatchSearchTerm(summaryDef, GetSummaryItemForItem(item));
    }

    protected virtual bool OnMatchSearchTerm(SummaryDef summaryDef, object item)
    {
      if (summaryDef == null)
      {
        return false;
      }

      // The index is built only from ItemSummaryDef, so items with a different definition, or any
      // item during an update, are checked one by one through MatchFilter.
      if (IsUpdating || (summaryDef != _itemSummaryDef))
      {
        // Super slow search, because it is already updating or we aren't sure if the definition is the same.
        return summaryDef.MatchFilter(SearchTerm, item);
      }
      else
      {
        if (_searchIndex == null)
        {
          // Built lazily on the first search after an update. It covers filtered-out items as
          // well, so an item can match again once it is hidden; null summary items are left out.
          _searchIndex = new SummarySearchIndex(summaryDef)
          {
            Items = Items.GetEnumerableIncludingFiltered().Select(GetSummaryItemForItem).Where(x => x != null).ToArray(),
          };
        }

        // SearchIndex recomputes its matching set only when the term changes, so calling this for
        // every item costs one set lookup each.
        _searchIndex.SearchTerm = SearchTerm;
        return _searchIndex.Match(item);
      }
    }

    /// <summary>
    /// Get the summary definition to use for a particular item.
    /// </summary>
    /// <remarks>
    /// The default implementation returns the value stored in the ItemSummaryDef property, which is correct for most cases.
    /// </remarks>
    public virtual SummaryDef GetSummaryDefForItem(T item)
    {
      return ItemSummaryDef;
    }

    /// <summary>
    /// Extract the object to bind to from the item in the list.
    /// </summary>
    /// <remarks>
    /// The default implementation returns the item itself.
    /// </remarks>
    protected virtual object GetSummaryItemForItem(T item)
    {
      return item;
    }
  }
}
