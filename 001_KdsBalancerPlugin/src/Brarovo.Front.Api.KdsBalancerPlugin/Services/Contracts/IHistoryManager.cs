/*
 * Records context changes as history and passes all five contexts back. It also reads an order's
 * last status update date, which may be null, and a terminal's recent order history, twenty orders
 * by default.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IHistoryManager
{
    (EventContext, BumpContext, OrderContext, QueueContext, TerminalRoutingContext) RecordChanges(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext, QueueContext queueContext,
        TerminalRoutingContext routingContext);

    DateTime? GetOrderLastStatusUpdateDate(Guid kitchenOrderId);

    IList<OrderHistoryDto> GetTerminalHistory(string terminalCode, int ordersCount = 20);
}
