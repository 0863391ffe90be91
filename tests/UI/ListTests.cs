/*
 * Tests the list and lookup data classes against three fixed part summaries. The first test fills
 * a list whose filter group is built from site values and checks its sort order. The second runs a
 * lookup through its filters, a favorite, a search and a result. The third checks that quick-item
 * settings cannot be set for a summary type that has no key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI.Filters;
using WelriVio.UI.Lists;
using WelriVio.UI.Lookups;
using WelriVio.UI.Services;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.UI
{
    public class ListTests
    {
        /// <summary>
        /// Builds a new array on every call, deliberately out of part-number order and covering two
        /// sites, so sorting and filtering visibly change what the tests see.
        /// </summary>
        private static PartSummary[] Parts() => new[]
        {
            new PartSummary { PartNo = "P-3", Description = "Gate valve", Site = "MAIN" },
            new PartSummary { PartNo = "P-1", Description = "Pump seal", Site = "WEST" },
            new PartSummary { PartNo = "P-2", Description = "Ball valve", Site = "MAIN" },
        };

        private sealed class PartListData : ListDataBase<PartSummary>
        {
            public PartListData() : base(new SummaryDefs())
            {
                ItemSummaryDef = SummaryDefController.GetSummaryDef(typeof(PartSummary));
                // Makes a "Site" group with one filter per distinct site, named by the lowercased
                // value, next to an "All" entry; for these parts that gives All, main and west.
                FilterManager.AddFilter(new GeneratedFilterGroup<PartSummary>("Site", x => x.Site, x => x.Site.ToLowerInvariant(), "All"));
            }

            public bool SortDescending { get; set; }

            /// <summary>
            /// Adds every part to Items; the base class orders and filters them, since the first
            /// test reads P-1, P-2, P-3 back.
            /// </summary>
            protected override Task OnUpdateAsync()
            {
                foreach (var part in Parts())
                {
                    Items.Add(part);
                }

                return Task.CompletedTask;
            }

            /// <summary>
            /// Ordinal comparison of part numbers; negating it reverses the order, so P-3 comes
            /// before P-2 when SortDescending is set.
            /// </summary>
            protected override int OnSortItem(PartSummary x, PartSummary y)
            {
                var result = string.CompareOrdinal(x.PartNo, y.PartNo);
                return SortDescending ? -result : result;
            }
        }

        [Fact]
        public async Task GeneratedFiltersAndSortOrderApplyToTheItems()
        {
            var list = new PartListData();
            await list.UpdateAsync();
            Assert.Equal(new[] { "P-1", "P-2", "P-3" }, list.Items.Select(x => x.PartNo));

            var session = list.FilterManager.BeginEditorSession();
            var sites = session.FilterGroups.Single();
            Assert.Equal(new[] { "All", "main", "west" }, sites.Filters.Select(x => x.Name));
            // Enabling a filter in the open session narrows Items straight away, with no commit,
            // which lets RevertChanges undo it later.
            sites.Filters.Single(x => x.Name == "main").IsEnabled = true;
            list.SortDescending = true;
            // SortDescending is read only inside OnSortItem, so the items are re-sorted explicitly
            // after the flag changes.
            list.Items.RefreshSort();

            Assert.Equal(new[] { "P-3", "P-2" }, list.Items.Select(x => x.PartNo));
            Assert.Equal("main", list.FilterManager.EnabledFiltersText);
            // Two of the three parts pass the main-site filter.
            Assert.Equal("2/3", list.FilterManager.RelatedItemsTally);

            session.RevertChanges();
            Assert.Equal(3, list.Items.Count);
        }

        [Fact]
        public async Task LookupFiltersSearchAndFavoritesShapeTheLookupList()
        {
            var request = new LookupRequest<PartSummary>("Parts", Parts())
            {
                AllowNull = true,
                Filters = new[] { LookupFilter<PartSummary>.Create("Main site", x => x.Site == "MAIN"), LookupFilter<PartSummary>.Create("Any site", null) },
            };
            var list = new LookupListData(new SummaryDefs());
            list.LoadRequest(request);
            await list.WaitForUpdateAsync();

            // The first filter is active after loading, and the items keep the source order, P-3
            // then P-2.
            Assert.Equal(new[] { "P-3", "P-2" }, list.Items.Select(x => ((PartSummary)x.Item).PartNo));

            list.SelectedFilter = list.Filters.Last();
            // "Any site" has no predicate, so all three parts show, plus one null entry because
            // AllowNull is set.
            Assert.Equal(4, list.Items.Count);
            list.FavoriteItem(list.Items.Single(x => ((PartSummary)x?.Item)?.PartNo == "P-2"));
            // The favorited P-2 now comes ahead of the other parts.
            Assert.Equal(LookupItemType.Favorite, list.Items.First(x => x.Item != null).ItemType);

            list.SearchTerm = "pump";
            // The search matches the description "Pump seal" and also drops the null entry.
            Assert.Equal("P-1", ((PartSummary)list.Items.Single().Item).PartNo);
            list.SelectedItem = list.Items.Single();
            Assert.Equal("P-1", list.GetResult<PartSummary>().Item.PartNo);
        }

        [Fact]
        public void QuickItemsNeedSummariesWithKeys()
        {
            var request = new LookupRequest<PartSummary>("Parts", Parts());

            // The lambda covers both the FromSettings call and the assignment, so the test does
            // not say which one throws.
            Assert.Throws<InvalidCastException>(() => request.QuickItemSettings = QuickItemSettings.FromSettings(null, "Parts", QuickItemOptions.Favorites));
        }
    }
}
