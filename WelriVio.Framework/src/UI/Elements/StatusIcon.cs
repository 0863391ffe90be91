#region Using statements


using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// Represents an icon image displayed to the right of the page view title 
    /// </summary>
    public partial class StatusIcon : ObservableBase
    {
        private UmaImage _image;

        /// <summary>
        /// Get or set the image of the status icon 
        /// </summary>
        public UmaImage Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        /// <summary>
        /// Creates the StatusIcon instance with the provided arguments
        /// </summary>
        public StatusIcon(UmaImage image)
        {
            _image = image;
        }

        /// <summary>
        /// Returns true when any changed table is a dependency of the status indicator's icon or
        /// color function; the icon function is checked first.
        /// </summary>
        public static bool HasStatusChanged(IMetadata metadata, DataChangeSet changeSet)
        {
            // Each function is named as "Owner.Function"; both parts are passed after splitting on
            // the first dot.
            var iconFunction = FunctionInfo.Get(metadata, metadata.GetStatusIndicator()?.IconFunction.Split('.')[0], metadata.GetStatusIndicator()?.IconFunction.Split('.')[1]);
            var colorFunction = FunctionInfo.Get(metadata, metadata.GetStatusIndicator()?.ColorFunction.Split('.')[0], metadata.GetStatusIndicator()?.ColorFunction.Split('.')[1]);

            // Perform a check on icon function first
            var changeTables = changeSet.EffectedTables.ToArray();
            if (iconFunction != null)
            {
                for (int i = 0; i < changeTables.Length; i++)
                {
                    foreach (var table in iconFunction?.Function.LuDependencies)
                    {
                        // Dependency names are converted to lower case with underscores before
                        // being compared with table names, so both use the same form.
                        if (table.ToLowerCaseUnderscore() == changeTables[i].TableName)
                            return true;
                    }
                }
            }
            if (colorFunction != null)
            {
                for (int i = 0; i < changeTables.Length; i++)
                {
                    foreach (var table in colorFunction?.Function.LuDependencies)
                    {
                        if (table.ToLowerCaseUnderscore() == changeTables[i].TableName)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary> 
        /// Queries offline RemoteData in case dependent table is modified then return the icon image
        /// </summary>
        public static async Task<StatusIcon> GetStatusIconOnChangeAsync(IMetadata metadata, IDataHandler data, DataChangeSet changeSet)
        {
            // Returns null when no dependency changed, so callers keep the current icon and skip
            // the query.
            return HasStatusChanged(metadata, changeSet) ? await GetStatusIconAsync(metadata, data) : null;
        }
    }
}
