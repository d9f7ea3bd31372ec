/*
 * Counts how many active by-dish item assignments fall on each queue code. Only items that can be
 * balanced, are not deleted and are not finished are counted.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.QueueLoadResult
{
    public sealed class ByDishQueueLoadResult : IQueueLoadResult
    {
        public Dictionary<int, int> QueueLoadByCode { get; }

        public ByDishQueueLoadResult(IReadOnlyCollection<KitchenOrderItemByDishBalanceInfo> kitchenOrderItems)
        {
            QueueLoadByCode = new Dictionary<int, int>();

            foreach (var item in kitchenOrderItems.Where(i => i.CanBeBalanced && !i.IsDeleted && !i.IsFinished))
            {
                // An item routed to two queues adds one to each. For example, three active items
                // all on queue 5 give {5: 3}. A queue listed twice for one item counts twice.
                foreach (var queue in item.QueueByQueueTypes.Select(qbqt => qbqt.QueueData).ToArray())
                {
                    var key = queue.Queue.Code;

                    if(!QueueLoadByCode.TryGetValue(key, out var count))
                    {
                        QueueLoadByCode[key] = 1;
                    } 
                    else
                    {
                        QueueLoadByCode[key] = count + 1;
                    }
                }
            }
        }
    }
}
