/*
 * TreeState stores one tree's settings in a shared ViewState under keys namespaced by the tree
 * name, and it creates a private ViewState when none is given.
 */
using System.Runtime.CompilerServices;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Data
{
    public sealed class TreeState
    {
        private readonly ViewState _viewState;
        private readonly string _treeName;

        public TreeState(ViewState viewState, string treeName)
        {
            _viewState = viewState ?? new ViewState();
            _treeName = treeName;
        }

        public bool? IsTreeOpened
        {
            get
            {
                // A missing key, or a value that can't be converted to Boolean, yields null rather
                // than false.
                _viewState.TryGetValue(StateName("isTreeOpened"), out var viewStateValue);
                if (MetadataExtensions.TryConvertToType(CpiDataType.Boolean, viewStateValue, out var isOpened))
                    return (bool)isOpened;

                return null;
            }
            set
            {
                _viewState.Assign(StateName("isTreeOpened"), value);
            }
        }

        public string StateName([CallerMemberName] string propertyName = null)
        {
            // For a tree named Orders and the name isTreeOpened, the key is
            // viewstate.Orders.isTreeOpened.
            return "viewstate." + _treeName + "." + propertyName;
        }
    }
}
