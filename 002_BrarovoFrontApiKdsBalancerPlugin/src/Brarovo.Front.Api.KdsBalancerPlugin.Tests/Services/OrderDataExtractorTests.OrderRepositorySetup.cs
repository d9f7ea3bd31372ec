/*
 * Stubs the order repository so that GetOrderWithItems returns the given order for any id.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class OrderDataExtractorTests
{
    private void SetupOrderRepository(Order orderData)
    {
        _orderRepositoryMock.Setup(r => r.GetOrderWithItems(It.IsAny<Guid>())).Returns(orderData);
    }
}
