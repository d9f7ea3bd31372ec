/*
 * Holds the outcome of balancing whole orders, where items are grouped per queue type and each
 * group goes to one queue. It mirrors the by-dish result: distinct chosen queues, visible order
 * items absent from every group, merging, and load counts. Merge mutates this instance's group
 * list and the matched groups in place.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.QueueLoadResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult
{
    public sealed class ByOrderBalanceResult: IBalanceResult
    {
        public List<KitchenOrderItemGroupsByOrderBalanceInfo> KitchenOrderItemGroups { get; }

        public ByOrderBalanceResult(List<KitchenOrderItemGroupsByOrderBalanceInfo> kitchenOrderItemGroups)
        {
            KitchenOrderItemGroups = kitchenOrderItemGroups;
        }

        public IReadOnlyCollection<QueueByQueueType> GetSelectedQueuesByQueueType()
        {
            // Each group contributes one queue entry. Groups of different types can share a queue,
            // and the comparer then keeps a single entry.
            return KitchenOrderItemGroups
                .Select(g => new QueueByQueueType(g.QueueTypeId, g.QueueData, g.QueueTypeCode))
                .Distinct(QueueByQueueType.Comparer)
                .ToArray();
        }
        
        public IReadOnlyCollection<KitchenOrderItem> GetNewItems(OrderContext orderContext)
        {
            // The groups are flattened once, so the filter below does not flatten them again for
            // every order item.
            var previousItems = KitchenOrderItemGroups.SelectMany(group => group.KitchenOrderItemInfos).ToList();
            return orderContext.KitchenItems.Where(item => item.IsVisible && !previousItems.Any(prevItem => prevItem.Id == item.Id)).ToArray();
        }

        public IBalanceResult Merge(IBalanceResult another)
        {
            // The cast throws if another is not a by-order result. Groups are matched by
            // QueueTypeCode. An unmatched group is copied and appended, while a matched group
            // absorbs the other's items and flags.
            foreach (var anotherGroup in ((ByOrderBalanceResult) another).KitchenOrderItemGroups)
            {
                var group = KitchenOrderItemGroups.FirstOrDefault(g => g.QueueTypeCode == anotherGroup.QueueTypeCode);

                if (group == null)
                {
                    // The copy keeps the other group's item list instance, so later merges into
                    // this group also add to that list.
                    group = new KitchenOrderItemGroupsByOrderBalanceInfo(anotherGroup.QueueTypeId,
                        anotherGroup.QueueTypeCode, anotherGroup.KitchenOrderItemInfos, anotherGroup.QueueData,
                        anotherGroup.CanBeBalanced);
                    // The constructor always starts unfinished, so the finished flag has to be
                    // carried over explicitly.
                    if (anotherGroup.IsFinished)
                    {
                        group.Finish();
                    }

                    KitchenOrderItemGroups.Add(group);
                }
                else
                {
                    group.Merge(anotherGroup);
                }
            }

            return this;
        }

        public IQueueLoadResult GetQueueLoadResult() => new ByOrderQueueLoadResult(KitchenOrderItemGroups);
    }
}
