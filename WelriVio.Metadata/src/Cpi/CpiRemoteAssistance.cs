/*
 * Binds remote-assistance navigation settings from JSON, where the all-lowercase key
 * "navigateswitch" fills the NavigateSwitch array.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiRemoteAssistance
    {
        [JsonProperty("navigate")]
        public CpiNavigate Navigate { get; set; }

        [JsonProperty("navigateswitch")]
        public CpiNavigateSwitch[] NavigateSwitch { get; set; }
    }
}
