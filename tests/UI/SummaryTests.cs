/*
 * Declares a part summary with three items and a two-row layout, along with a summary-definition
 * controller whose designer is turned off. The tests build definitions from the summary and check
 * item placement, display values and multi-word matching. They also save an edited layout to a
 * settings profile and reload it, and check that a profile naming an unknown item is tolerated.
 */
using System;
using System.Linq;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.UI
{
    [Summary]
    public sealed class PartSummary : SummaryBase<PartSummary>
    {
        [SummaryItem(Name = "Part")]
        public string PartNo { get; set; }

        [SummaryItem(Name = "Description")]
        public string Description { get; set; }

        [SummaryItem(Name = "Site")]
        public string Site { get; set; }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PartNo), Path(x => x.Description));
            builder.AddRow(Path(x => x.Site));
        }
    }

    /// <summary>
    /// Summary definitions as the app's UI controller makes them, without a stored profile.
    /// </summary>
    internal sealed class SummaryDefs : ISummaryDefController
    {
        public bool IsDesignerAllowed => false;

        /// <summary>
        /// Passes a fresh in-memory profile on each call, so definitions obtained this way never
        /// share saved layout changes.
        /// </summary>
        public SummaryDef GetSummaryDef(Type type, string layoutName = null) => Create(type, new InMemorySettings());

        public static SummaryDef Create(Type type, ISettings profile) => SummaryDefBuilder.Create(null, type).CreateSummaryDef(null, null, true, profile);

        public void UpdateSummaryDefVariant(Type type, string layoutName = null, Orientation? desiredOrientation = null)
        {
        }

        public System.Threading.Tasks.Task<bool> OpenSummaryDefDesigner(Type type, string layoutName = null, System.Collections.Generic.IEnumerable<object> exampleItems = null)
        {
            return System.Threading.Tasks.Task.FromResult(false);
        }
    }

    public class SummaryTests
    {
        private static readonly PartSummary Valve = new PartSummary { PartNo = "P-3", Description = "Gate valve", Site = "MAIN" };

        [Fact]
        public void TheLayoutPlacesItemsAndSearchesTheirValues()
        {
            var def = SummaryDefs.Create(typeof(PartSummary), new InMemorySettings());

            // Item ids are the property names; row 0 holds PartNo and Description, and row 1 holds
            // Site.
            Assert.Equal(new[] { "PartNo@0,0", "Description@0,1", "Site@1,0" }, def.Items.Select(x => x.Id + "@" + x.Row + "," + x.Column));
            Assert.Equal("Gate valve", def.Items[1].GetDisplayValue(Valve));
            // Every word has to match some item value: "valve" matches the description and "main"
            // matches the site "MAIN", while "west" matches nothing.
            Assert.True(def.MatchFilter("valve main", Valve));
            Assert.False(def.MatchFilter("valve west", Valve));
        }

        [Fact]
        public void ADesignedLayoutIsKeptInTheProfile()
        {
            var profile = new InMemorySettings();
            var def = SummaryDefs.Create(typeof(PartSummary), profile);
            var layoutChanges = 0;
            def.LayoutChanged += (s, e) => layoutChanges++;
            // The three edits inside this block raise LayoutChanged only once, as the count
            // checked below shows.
            using (def.DeferLayoutChanged())
            {
                // Removing Description moves Site to index 1, so the next two lines place Site at
                // row 0, column 1.
                def.Items.RemoveAt(1);
                def.Items[1].Row = 0;
                def.Items[1].Column = 1;
            }

            def.SaveToProfile(profile);
            var reloaded = SummaryDefs.Create(typeof(PartSummary), profile);

            Assert.Equal(1, layoutChanges);
            Assert.Equal(new[] { "PartNo@0,0", "Site@0,1" }, reloaded.Items.Select(x => x.Id + "@" + x.Row + "," + x.Column));
        }

        [Fact]
        public void AProfileEntryForAnItemThatNoLongerExistsIsSkipped()
        {
            var profile = new InMemorySettings();
            profile.AddToList("Items", "Gone");
            // Only the ids listed in the profile are loaded; "Gone" names no property and is
            // dropped.
            profile.AddToList("Items", "Site");

            var def = SummaryDefs.Create(typeof(PartSummary), profile);

            Assert.Equal(new[] { "Site" }, def.Items.Select(x => x.Id));
        }
    }
}
