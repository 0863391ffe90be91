/*
 * Describes a procedure as a name, a type, typed parameters and layers, each layer holding its own
 * variable declarations and execute steps.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiProc
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public ProcedureType Type { get; set; }

        [JsonProperty(PropertyName = "params")]
        public CpiParam[] Parameters { get; set; }

        [JsonProperty(PropertyName = "layers")]
        public CpiProcLayer[] Layers { get; set; }

        /// <summary>
        /// Internal, so Newtonsoft's default mapping skips it and code in this assembly fills it.
        /// </summary>
        internal string[] DependantEntities { get; set; }
    }

    public class CpiProcLayer
    {
        [JsonProperty(PropertyName = "vars")]
        public CpiParam[] Vars { get; set; }

        [JsonProperty(PropertyName = "execute")]
        public CpiExecute[] Execute { get; set; }
    }
}
