/*
 * Home page contract. It holds dashboard and app menu item collections, an async update of dynamic
 * items that takes an optional change set, a cancel for that update, and loaded, counters-updated
 * and status-indicator events.
 */
using WelriVio.Data;
using WelriVio.UI.Navigation;
using WelriVio.UI.Navigation.Rules;
using WelriVio.Utility;
using System;
using System.Threading.Tasks;
using WelriVio.Services;

namespace WelriVio.Framework.UI.Navigation
{
    public interface IHomePageItems
    {
        ViewableCollection<AppMenuItem> DashboardItems { get; }

        ViewableCollection<AppMenuItem> AppMenuItems { get; }

        Task UpdateDynamicItems(DataChangeSet changeSet = null);

        void CancelDynamicItemUpdate();

        event EventHandler<EventArgs> Loaded;

        event EventHandler<EventArgs> CountersUpdated;

        event EventHandler<EventArgs> StatusIndicatorChanged;
    }
}
