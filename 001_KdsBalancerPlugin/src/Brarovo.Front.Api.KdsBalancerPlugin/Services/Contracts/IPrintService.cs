/*
 * Printing stage contract: takes all five contexts and returns them, with the order context first.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IPrintService
{
    (OrderContext, QueueContext, TerminalRoutingContext, BumpContext, EventContext) PrintOrder(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext, QueueContext queueContext,
        TerminalRoutingContext terminalRoutingContext);
}
