/*
 * Gives a typed view over the non-generic LookupRequest. Each typed member hides the base member
 * with `new` and stores its value in the base as object-based data. Getters wrap base delegates or
 * cast base values back to T, and setters wrap typed delegates so the base can call them with
 * plain objects. Type is set to typeof(T) for code that only sees the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using WelriVio.UI.Data;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;
using WelriVio.Localization;

namespace WelriVio.Framework.UI.Lookups
{
    public class LookupRequest<T> : LookupRequest
    {
        /// <summary>
        /// Has its own backing field, so a value set here does not reach the base
        /// SearchBarPlaceholder.
        /// </summary>
        public new string SearchBarPlaceholder { get; set; }

        public new IEnumerable<T> Items
        {
            // Cast<T> is lazy, so an element that is not a T only throws when the sequence is
            // enumerated.
            get => base.Items != null ? base.Items.Cast<T>() : null;
            set => base.Items = value;
        }

        public new IEnumerable<LookupFilter<T>> Filters
        {
            get => base.Filters != null ? (IEnumerable<LookupFilter<T>>)base.Filters.Cast<LookupFilter<T>>() : null;
            set => base.Filters = value;
        }

        public new T SelectedItem
        {
            // A null base value maps to default(T), so a value-type T gets its default instead of
            // failing to unbox null.
            get => base.SelectedItem == null ? default(T) : (T)base.SelectedItem;
            set => base.SelectedItem = value;
        }

        public new Func<T, string> GroupSelector
        {
            get => base.GroupSelector == null ? null : (x => base.GroupSelector(x));
            // Base callers may pass any object; an argument that is not a T gets a null group
            // instead of an exception.
            set { if (value == null) base.GroupSelector = null; else base.GroupSelector = x => x is T v ? value(v) : null; }
        }

        public new Func<LookupQuery, IDataLoader<T>> DataProvider
        {
            get => base.DataProvider == null ? null : x => (IDataLoader<T>)base.DataProvider(x);
            set { if (value == null) base.DataProvider = null; else base.DataProvider = query => value(query); }
        }

        public new Predicate<T> SelectedItemPredicate
        {
            get => base.SelectedItemPredicate != null ? (x => base.SelectedItemPredicate(x)) : null;
            // An argument that is neither null nor a T short-circuits to false before the cast
            // runs.
            set => base.SelectedItemPredicate = value == null ? null : new Predicate<object>(x => (x == null || x is T) && value((T)x));
        }

        public new Func<IEnumerable<string>, CancellationToken, Task<IEnumerable<T>>> ItemRetriever
        {
            get => base.ItemRetriever == null ? null : async (x, cancelToken) => (await base.ItemRetriever(x, cancelToken)).Cast<T>();
            set => base.ItemRetriever = async (x, cancelToken) => await value(x, cancelToken);
        }

        public new Func<T, string> SelectedItemIdRetriever
        {
            get => base.SelectedItemIdRetriever == null ? null : (x => base.SelectedItemIdRetriever(x));
            // The wrapper casts the base object to T, so a non-T argument throws
            // InvalidCastException.
            set => base.SelectedItemIdRetriever = x => value((T)x);
        }

        public new Func<T, string> ItemIdRetriever
        {
            get => base.ItemIdRetriever == null ? null : (x => base.ItemIdRetriever(x));
            set => base.ItemIdRetriever = x => value((T)x);
        }

        public LookupRequest(string title) : base()
        {
            Title = title;
            Type = typeof(T);
        }

        public LookupRequest(string title, IEnumerable<T> items)
        {
            Title = title;
            Items = items;
            Type = typeof(T);
            // The provider ignores the query and hands the same captured items to a new DataLoader
            // on each call.
            DataProvider = q => new DataLoader<T>(items);
        }

        public LookupRequest(string title, IEnumerable<T> items, T selectedItem) : this(title, items)
        {
            // Runs after the chained constructor, so Items and DataProvider are already set.
            SelectedItem = selectedItem;
        }
    }
}
