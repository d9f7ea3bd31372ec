/*
 * Balancing stage contract: turns event, bump and order contexts into those plus a queue context,
 * and clears balance data for a closed order.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IBalancer
{
    (EventContext, BumpContext, OrderContext, QueueContext) Balance(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext);

    void ClearClosedOrderBalanceData(Guid kitchenOrderId, Guid correlationId);
}
