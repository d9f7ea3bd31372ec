/*
 * Contract for one kitchen order's balancing outcome. It exposes the queues chosen per queue type,
 * the order items it does not yet cover, merging with a later result, and the queue load the
 * result accounts for.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.QueueLoadResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;

public interface IBalanceResult
{
    IReadOnlyCollection<QueueByQueueType> GetSelectedQueuesByQueueType();

    IReadOnlyCollection<KitchenOrderItem> GetNewItems(OrderContext orderContext);

    IBalanceResult Merge(IBalanceResult another);

    IQueueLoadResult GetQueueLoadResult();
}
