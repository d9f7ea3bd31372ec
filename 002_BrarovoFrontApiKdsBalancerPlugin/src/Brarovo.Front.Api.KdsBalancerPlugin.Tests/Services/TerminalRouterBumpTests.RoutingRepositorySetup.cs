/*
 * Stubs the routing repository so that GetWithItemsRouting returns no stored routing for any order
 * id.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalRouterBumpTests
{
    private void SetupRoutingRepository()
    {
        _routingRepositoryMock
            .Setup(r => r.GetWithItemsRouting(It.IsAny<Guid>()))
            .Returns(Array.Empty<OrderTerminalRouting>());
    }
}
