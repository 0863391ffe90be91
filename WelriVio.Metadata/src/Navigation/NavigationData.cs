using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.Metadata.Navigation
{
    /// <summary>
    /// The navigator entries of an app, taken from a navigation blob or from the menus of the
    /// clients' layouts, in sort order.
    /// </summary>
    public sealed class NavigationData
    {
        public IReadOnlyList<MenuItemData> MenuItems { get; }

        /// <summary>
        /// Each client's layout menus are gathered, with that client's projection as the default
        /// for its items.
        /// </summary>
        public NavigationData(ILogger logger, CpiMetadata metadata)
        {
            if (metadata == null)
                throw new ArgumentNullException(nameof(metadata));

            var items = new List<MenuItemData>();
            foreach (var client in metadata.GetClients())
            {
                if (client.Layout?.Menus != null)
                    AddItems(items, client.Projection?.Name, client.Layout.Menus);
            }

            MenuItems = Sort(items);
        }

        public NavigationData(ILogger logger, MetadataBlob navMetadataBlob, CpiMetadata metadata)
        {
            // A missing blob throws InvalidDataException, not ArgumentNullException.
            if (navMetadataBlob == null)
                throw new InvalidDataException(nameof(navMetadataBlob));
            if (metadata == null)
                throw new ArgumentNullException(nameof(metadata));

            var items = new List<MenuItemData>();
            // The blob's menus take the projection of the client metadata, which may be null.
            AddItems(items, metadata.GetClientMetadata()?.Projection?.Name, CpiMenu.Create(navMetadataBlob.Cpi));
            MenuItems = Sort(items);
        }

        private static void AddItems(List<MenuItemData> items, string projectionName, Dictionary<string, CpiMenu> menus)
        {
            foreach (var pair in menus)
            {
                var menu = pair.Value;
                if (menu == null)
                    continue;

                NavigationType type;
                string target;
                // The first of Assistant, Tree and External that is set wins; otherwise the item
                // is a page, whose target may be null.
                if (menu.Assistant != null)
                {
                    type = NavigationType.Assistant;
                    target = menu.Assistant;
                }
                else if (menu.Tree != null)
                {
                    type = NavigationType.Tree;
                    target = menu.Tree;
                }
                else if (menu.External != null)
                {
                    type = NavigationType.External;
                    target = menu.External;
                }
                else
                {
                    type = NavigationType.Page;
                    target = menu.Page;
                }

                // A count datasource projection overrides the default projection, and a menu
                // without a name takes its dictionary key.
                items.Add(new MenuItemData(menu.Count?.DatasourceProjection ?? projectionName, type, menu.Label, menu.Name ?? pair.Key,
                    target, menu.Icon, menu.SortOrder, menu.Count?.DatasourceFunction, menu.Count?.DatasourceFunctionEntitySet,
                    menu.Visible?.DatasourceFunction));
            }
        }

        /// <summary>
        /// OrderBy is stable: items with equal sort orders keep the order they were added.
        /// </summary>
        private static IReadOnlyList<MenuItemData> Sort(List<MenuItemData> items) => items.OrderBy(x => x.SortOrder).ToArray();
    }
}
