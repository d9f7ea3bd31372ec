using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

/// <summary>
/// Returns the contexts so this step can be chained with the other pipeline stages.
/// </summary>
public interface IExternalDataAdapter
{
    (EventContext, BumpContext, OrderContext, QueueContext, TerminalRoutingContext) SaveExternalData(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext, QueueContext queueContext,
        TerminalRoutingContext routingContext);
}
