/*
 * JSON record for one item of a kitchen order: its id, actions, a deleted flag, and a parent item
 * id that stays null when the payload gives none.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class KitchenOrderItemData
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("actions")]
        public List<KVSAction> Actions { get; set; }

        [JsonProperty("parentItemId")]
        public Guid? ParentItemId { get; set; }

        [JsonProperty("deleted")]
        public bool Deleted { get; set; }
    }
}
