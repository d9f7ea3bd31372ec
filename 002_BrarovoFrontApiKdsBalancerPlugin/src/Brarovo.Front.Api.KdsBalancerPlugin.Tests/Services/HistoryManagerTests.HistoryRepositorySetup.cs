/*
 * Stubs the three history repository reads so that each returns the given array for any order id,
 * terminal name or count, which lets a test fix the history that the manager sees.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class HistoryManagerTests
{
    private void SetupHistoryRepository(OrderHistory[] orderHistory, OrderItemHistory[] orderItemsHistory,
        OrderHistory[] terminalLastOrders)
    {
        _historyRepositoryMock.Setup(r => r.GetOrderHistory(It.IsAny<Guid>())).Returns(orderHistory);
        _historyRepositoryMock.Setup(r => r.GetOrderItemsHistory(It.IsAny<Guid>())).Returns(orderItemsHistory);
        _historyRepositoryMock.Setup(r => r.GetTerminalLastOrdersData(It.IsAny<string>(), It.IsAny<int>()))
            .Returns(terminalLastOrders);
    }
}
