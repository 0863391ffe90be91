/*
 * Adds to a caller's set the attributes that a line chart's series reads, so the element's query
 * selects them.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// Collects the attributes an element's metadata reads, so its query selects them.
    /// </summary>
    public static class AttributeFinder
    {
        public static void FindInLineChart(ICollection<string> attributes, IMetadata metadata, string projectionName, CpiLineChart lineChart)
        {
            // The X column is added only when every part of its path is present.
            var xColumn = lineChart?.Series?.XColumn?.Column?.Attribute;
            if (xColumn != null)
            {
                attributes.Add(xColumn);
            }

            // Each Y column's attribute is added in order. Columns without an attribute, and
            // charts without Y content, add nothing.
            foreach (var yColumn in lineChart?.Series?.YColumn?.Content?.Select(x => x.Column?.Attribute).Where(x => x != null) ?? Enumerable.Empty<string>())
            {
                attributes.Add(yColumn);
            }
        }
    }
}
