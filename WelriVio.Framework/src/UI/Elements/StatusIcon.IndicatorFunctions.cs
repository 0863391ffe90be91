/*
 * Builds a status icon from the metadata's status indicator. The icon function's text is loaded as
 * an icon. When a color function exists, its text is read as an emphasis and tints that icon. Both
 * functions run through the data handler with no parameters, and a failed call counts as no value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Metadata;
using WelriVio.UI.Icons;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    public partial class StatusIcon
    {
        /// <summary>
        /// Runs the status indicator's icon and color functions ("Projection.Function"). Null when
        /// there is no status indicator or its icon function gives no known icon.
        /// </summary>
        public static async Task<StatusIcon> GetStatusIconAsync(IMetadata metadata, IDataHandler data)
        {
            var indicator = metadata.GetStatusIndicator();
            if (indicator?.IconFunction == null)
                return null;

            var image = IconUtils.Load(await CallFunctionAsync(data, indicator.IconFunction) as string);
            if (image == null)
                return null;

            // With no color function, or an emphasis that yields no color, the icon is used as
            // loaded.
            var color = indicator.ColorFunction == null ? null : UmaColor.FromEmphasis(await CallFunctionAsync(data, indicator.ColorFunction) as string);
            return new StatusIcon(color.HasValue ? image.NewWithColor(color.Value) : image);
        }

        private static async Task<object> CallFunctionAsync(IDataHandler data, string function)
        {
            // A name such as "Projection.Function" splits into two parts, which become the first
            // two arguments; any further part is dropped.
            var names = function.Split('.');
            var result = await data.PerformFunctionAsync(names[0], names[1], new Dictionary<string, object>());
            return result.Failed ? null : result.Value;
        }
    }
}
