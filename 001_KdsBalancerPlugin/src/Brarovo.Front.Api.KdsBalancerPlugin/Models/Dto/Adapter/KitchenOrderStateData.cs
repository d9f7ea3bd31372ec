/*
 * JSON model of kitchen order state: "states" holds the order's state history, "item_states" the
 * per-item states.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class KitchenOrderStateData
    {
        [JsonProperty("states")]
        public List<StateHistory> StateHistory { get; set; }

        [JsonProperty("item_states")]
        public List<KitchenItemState> ItemStates { get; set; }
    }
}
