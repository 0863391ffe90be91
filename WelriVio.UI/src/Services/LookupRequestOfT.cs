/*
 * Gives a typed view over the untyped LookupRequest. Each hiding property writes to the base
 * member of the same name and reads it back converted: collections through Cast<T>, and delegates
 * wrapped so that T-typed callbacks accept and return object. Null delegates stay null both ways,
 * except that the SummaryRetriever setter always wraps. The constructors record typeof(T) as Type,
 * and the items constructor also installs a data provider over those same items.
 */
using WelriVio.UI.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.UI.Services
{
    public class LookupRequest<T> : LookupRequest
    {
        public new IEnumerable<T> Items
        {
            // Cast is lazy, so an element that is not a T only throws once the sequence is
            // enumerated.
            get { return base.Items?.Cast<T>(); }
            set { base.Items = value; }
        }

        public new IEnumerable<LookupFilter<T>> Filters
        {
            get { return base.Filters?.Cast<LookupFilter<T>>(); }
            set { base.Filters = value; }
        }

        public new T SelectedItem
        {
            // A null base value gives default(T), for example 0 when T is int, instead of failing
            // the cast.
            get { return base.SelectedItem == null ? default(T) : (T)base.SelectedItem; }
            set { base.SelectedItem = value; }
        }

        public new Func<T, string> GroupSelector
        {
            // The wrapper reads base.GroupSelector at each call, so a later assignment through the
            // base is picked up.
            get => base.GroupSelector == null ? null : new Func<T, string>(x => base.GroupSelector(x));
            // Objects that are not a T get a null group instead of an invalid cast.
            set => base.GroupSelector = value == null ? null : new Func<object, string>(x => x is T y ? value(y) : null);
        }

        public new Func<LookupQuery, IDataLoader<T>> DataProvider
        {
            get => base.DataProvider == null ? null : new Func<LookupQuery, IDataLoader<T>>(x => (IDataLoader<T>)base.DataProvider(x));
            set => base.DataProvider = value == null ? null : new Func<LookupQuery, IDataLoader>(query => value(query));
        }

        public new Predicate<T> SelectedItemPredicate
        {
            get => base.SelectedItemPredicate == null ? null : new Predicate<T>(x => base.SelectedItemPredicate(x));
            // A non-null object that is not a T is treated as not selected.
            set => base.SelectedItemPredicate = value == null ? null : new Predicate<object>(x => x == null || x is T ? value((T)x) : false);
        }

        public new Func<IEnumerable<string>, Task<IEnumerable<T>>> SummaryRetriever
        {
            get => base.SummaryRetriever == null ? null : new Func<IEnumerable<string>, Task<IEnumerable<T>>>(async x => (await base.SummaryRetriever(x)).Cast<T>());
            set => base.SummaryRetriever = async x => await value(x);
        }

        public string SearchBarPlaceholder { get; set; }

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
            // The query is ignored, so every lookup gets a loader over the full list that was
            // passed in.
            DataProvider = q => new DataLoader<T>(items);
        }

        public LookupRequest(string title, IEnumerable<T> items, T selectedItem) : this(title, items)
        {
            SelectedItem = selectedItem;
        }
    }
}
