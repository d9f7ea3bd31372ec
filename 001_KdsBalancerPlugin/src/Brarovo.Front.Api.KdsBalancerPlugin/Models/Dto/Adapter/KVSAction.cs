/*
 * JSON model pairing a terminal code with its resolution; the "accessLevel" field fills
 * Resolution.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class KVSAction
    {
        [JsonProperty("terminalCode")]
        public string TerminalCode { get; set; }

        [JsonProperty("accessLevel")]
        public PredicateResolution Resolution { get; set; }
    }
}
