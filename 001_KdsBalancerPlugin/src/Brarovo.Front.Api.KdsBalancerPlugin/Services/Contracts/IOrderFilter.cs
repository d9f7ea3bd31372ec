using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IOrderFilter
{
    (EventContext, BumpContext) FilterOrder(EventContext eventContext, BumpContext bumpContext);
}
