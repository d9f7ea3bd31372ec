/*
 * Extends the item info with the queues chosen for this item when balancing by dish.
 */
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem
{
    public sealed class KitchenOrderItemByDishBalanceInfo: KitchenOrderItemInfo
    {
        public List<QueueByQueueType> QueueByQueueTypes { get; set; }
    }
}
