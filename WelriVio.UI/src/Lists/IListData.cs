/*
 * Declares bindable list data that raises PropertyChanged. It exposes Items along with IsUpdating
 * and HasMoreItems, async methods to continue an update or wait for one, a saved scroll position,
 * a click switch and a scroll-to-item event.
 */
namespace WelriVio.UI.Lists
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using WelriVio.UI.Controls;

    public interface IListData : INotifyPropertyChanged
    {
        bool IsUpdating { get; }

        bool HasMoreItems { get; }

        Task ContinueUpdateAsync();

        Task WaitForUpdateAsync();

        IReadOnlyList<object> Items { get; }

        ScrollPosition SavedScrollPosition { get; set; }

        bool IsClickEnabled { get; set; }

        event EventHandler<ScrollToItemEventArgs> ScrollToItemEvent;
    }
}
