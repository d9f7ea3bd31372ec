/*
 * Counts how many open by-order groups sit on each queue code, skipping groups that cannot be
 * balanced or are already finished.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.QueueLoadResult
{
    public sealed class ByOrderQueueLoadResult : IQueueLoadResult
    {
        public Dictionary<int, int> QueueLoadByCode { get; }

        public ByOrderQueueLoadResult(IEnumerable<KitchenOrderItemGroupsByOrderBalanceInfo> groups)
        {
            QueueLoadByCode = new Dictionary<int, int>();

            foreach (var group in groups)
            {
                if (!group.CanBeBalanced || group.IsFinished)
                {
                    continue;
                }

                // Each group counts once, however many items it holds. For example, two open
                // groups on queue 2 with 1 and 6 items give {2: 2}.
                var key = group.QueueData.Queue.Code;

                if (QueueLoadByCode.TryGetValue(key, out var count))
                {
                    QueueLoadByCode[key] = count + 1;
                }
                else
                {
                    QueueLoadByCode[key] = 1;
                }
            }
        }
    }
}
