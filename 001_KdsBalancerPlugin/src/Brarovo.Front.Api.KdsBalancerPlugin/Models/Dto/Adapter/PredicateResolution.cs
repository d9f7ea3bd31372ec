/*
 * JSON model of a resolved predicate: an access level read from "action", an optional status code
 * to bump to, and a view mode.
 */
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class PredicateResolution
    {
        [JsonProperty("action")]
        public KVSAccessLevel Action { get; set; }

        [JsonProperty("bumpToStatusCode")]
        public int? BumpToStatusCode { get; set; }

        [JsonProperty("viewMode")]
        public string ViewMode { get; set; }
    }
}
