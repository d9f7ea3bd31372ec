/*
 * Routes kitchen orders to terminals. It decides whether an order can be bumped from a terminal,
 * processes bump requests, and builds a terminal routing context from the other four contexts.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface ITerminalRouter
{
    bool CouldBeBumped(Guid kitchenOrderId, string terminalCode, bool needToClear);

    (EventContext, BumpContext) ProcessBumpRequest(EventContext eventContext, BumpContext bumpContext);

    (EventContext, BumpContext, OrderContext, QueueContext, TerminalRoutingContext) Route(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext, QueueContext queueContext);
}
