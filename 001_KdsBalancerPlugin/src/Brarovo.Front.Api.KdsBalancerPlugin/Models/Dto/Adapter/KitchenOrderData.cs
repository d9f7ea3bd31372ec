/*
 * Newtonsoft-mapped payload for one kitchen order: actions, items, kitchen state, queue data,
 * deleted items, flags for deleted, paid and clear, and the order status type from the orders data
 * layer. Keys mix camelCase and snake_case, so each property depends on its JsonProperty name
 * rather than its C# name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class KitchenOrderData
    {
        [JsonProperty("actions")]
        public List<KVSAction> Actions { get; set; }

        [JsonProperty("items")]
        public List<KitchenOrderItemData> Items { get; set; }

        [JsonProperty("state")]
        public KitchenOrderState State { get; set; }

        /// <summary>
        /// Holds several queue placements under the queues key, apart from the single Queue
        /// property read from the queue key; one payload can carry both.
        /// </summary>
        [JsonProperty("queues")]
        public IList<KitchenOrderQueueData> Queues { get; set; }

        [JsonProperty("hash")]
        [Obsolete]
        public string Hash { get; set; }

        [JsonProperty("deleted_items")]
        public List<DeletedItemState> DeletedItems { get; set; }

        [JsonProperty("deleted")]
        public bool Deleted { get; set; }

        [JsonProperty("paid")]
        public bool Paid { get; set; }

        [JsonProperty("order_state")]
        public OrderStatus OrderState { get; set; }

        [JsonProperty("clear")]
        public bool Clear { get; set; }

        [JsonProperty("queue")]
        public KitchenOrderQueueData Queue { get; set; }
    }
}
