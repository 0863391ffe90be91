/*
 * Navigation parameter that carries the sync page tab to open, serialized through DataMember so
 * the tab selection can be passed.
 */
using System.Runtime.Serialization;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Navigation
{
    [DataContract]
    public class SyncMonitorNavParams : NavigationParameter
    {
        [DataMember]
        public SyncPageTab SelectedSyncPageTab { get; set; }

        public SyncMonitorNavParams(SyncPageTab selectedSyncPageTab)
        {
            SelectedSyncPageTab = selectedSyncPageTab;
        }
    }
}
