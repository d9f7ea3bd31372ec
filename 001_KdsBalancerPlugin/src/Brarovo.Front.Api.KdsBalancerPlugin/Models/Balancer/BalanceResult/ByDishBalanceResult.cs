/*
 * Holds the outcome of balancing item by item, where each item carries its own chosen queues. It
 * reports the distinct queues in use and finds visible order items not yet balanced. It can also
 * absorb another by-dish result and build per-queue load counts from its items.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.QueueLoadResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult
{
    public sealed class ByDishBalanceResult : IBalanceResult
    {
        public IReadOnlyCollection<KitchenOrderItemByDishBalanceInfo> KitchenOrderItems { get; private set; }

        public ByDishBalanceResult(IReadOnlyCollection<KitchenOrderItemByDishBalanceInfo> kitchenOrderItems)
        {
            KitchenOrderItems = kitchenOrderItems;
        }

        public IReadOnlyCollection<QueueByQueueType> GetSelectedQueuesByQueueType()
        {
            // If two items are routed to the same queue, that queue appears once, as judged by
            // QueueByQueueType.Comparer.
            return KitchenOrderItems
                .SelectMany(i => i.QueueByQueueTypes)
                .Distinct(QueueByQueueType.Comparer)
                .ToArray();
        }  

        public IReadOnlyCollection<KitchenOrderItem> GetNewItems(OrderContext orderContext)
        {
            // Items are matched by Id only. Hidden items are left out even when they are new. Each
            // candidate scans every held item.
            return orderContext.KitchenItems
                .Where(item => item.IsVisible &&
                               !KitchenOrderItems.Any(previousItem => previousItem.Id == item.Id))
                .ToArray();
        }

        public IBalanceResult Merge(IBalanceResult another)
        {
            // The cast throws InvalidCastException if another is a different result kind. Items
            // are concatenated without dropping duplicate Ids, and this instance is changed and
            // then returned.
            var anotherResult = ((ByDishBalanceResult) another).KitchenOrderItems;

            KitchenOrderItems = KitchenOrderItems.Concat(anotherResult).ToArray();

            return this;
        }

        public IQueueLoadResult GetQueueLoadResult() => new ByDishQueueLoadResult(KitchenOrderItems);
    }
}
