using System;
using System.Collections.Generic;
using AutoFixture;
using AutoFixture.Kernel;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    /// <summary>
    /// Тесты для сервиса HistoryManager
    /// </summary>
    public sealed partial class HistoryManagerTests
    {
        private readonly Mock<IPluginLogger> _loggerMock;
        private readonly Mock<IHistoryRepository> _historyRepositoryMock;
        private readonly Mock<IOrderRepository> _orderRepositoryMock;
        private readonly HistoryManager _sut;

        public HistoryManagerTests()
        {
            _loggerMock = new Mock<IPluginLogger>();

            _historyRepositoryMock = new Mock<IHistoryRepository>();
            _orderRepositoryMock = new Mock<IOrderRepository>();

            _sut = new HistoryManager(_loggerMock.Object, _historyRepositoryMock.Object, _orderRepositoryMock.Object, TimeProvider.System);
        }

        #region GetTerminalHistory

        [Fact]
        public void GetTerminalHistory_NullTerminalCode_ReturnsEmptyArray()
        {
            var result = _sut.GetTerminalHistory(null, 20);

            result.Should().BeEmpty();
        }

        [Fact]
        public void GetTerminalHistory_EmptyTerminalCode_ReturnsEmptyArray()
        {
            var result = _sut.GetTerminalHistory(string.Empty, 20);

            result.Should().BeEmpty();
        }

        [Fact]
        public void GetTerminalHistory_NoOrdersHistoryForTerminal_ReturnsEmptyArray()
        {
            var terminalCode = TestHelper.Fixture.Create<string>();

            SetupHistoryRepository(null, null, Array.Empty<OrderHistory>());

            var result = _sut.GetTerminalHistory(terminalCode, 20);

            result.Should().BeEmpty();
        }

        [Fact]
        public void GetTerminalHistory_HasValidData_ReturnsNotEmptyResult()
        {
            var terminalCode = TestHelper.Fixture.Create<string>();
            var orderData = CreateOrderData();
            var itemData = CreateOrderItemData();

            orderData.AddItem(itemData);

            var logIds = new OrderHistory[]
            {
                OrderHistory.Create
                (
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderData.Id,
                    terminalCode: terminalCode,
                    state: TestHelper.Fixture.Create<KitchenOrderState>(),
                    updateTime: TestHelper.Fixture.Create<DateTime>()
                )
            };

            var itemLogIds = new OrderItemHistory[]
            {
                OrderItemHistory.Create
                (
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderData.Id,
                    itemId: itemData.Id,
                    terminalCode: terminalCode,
                    state: TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                    updateTime: TestHelper.Fixture.Create<DateTime>()
                )
            };

            SetupOrdersRepository(orderData, new[] { orderData });
            SetupHistoryRepository(null, itemLogIds, logIds);

            var result = _sut.GetTerminalHistory(terminalCode, 20);

            result.Should().NotBeEmpty();
        }

        [Fact]
        public void GetTerminalHistory_HasValidDataWithNoItems_ReturnsNotEmptyResult()
        {
            var terminalCode = TestHelper.Fixture.Create<string>();
            var orderData = CreateOrderData();
            var itemData = CreateOrderItemData();

            orderData.AddItem(itemData);

            var logIds = new OrderHistory[]
            {
                OrderHistory.Create
                (
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderData.Id,
                    terminalCode: terminalCode,
                    state: TestHelper.Fixture.Create<KitchenOrderState>(),
                    updateTime: TestHelper.Fixture.Create<DateTime>()
                )
            };

            SetupOrdersRepository(orderData, new[] { orderData });
            SetupHistoryRepository(null, Array.Empty<OrderItemHistory>(), logIds);

            var result = _sut.GetTerminalHistory(terminalCode, 20);

            result.Should().NotBeEmpty();
        }

        [Fact]
        public void GetTerminalHistory_NoOrderDataForHistory_ReturnsEmptyResult()
        {
            var terminalCode = TestHelper.Fixture.Create<string>();
            var orderData = CreateOrderData();
            var itemData = CreateOrderItemData();

            orderData.AddItem(itemData);

            SetupOrdersRepository(orderData, new[] { orderData });
            SetupHistoryRepository(null, null, Array.Empty<OrderHistory>());

            var result = _sut.GetTerminalHistory(terminalCode, 20);

            result.Should().BeEmpty();
        }

        #endregion

        #region GetLastOrderUpdateDate

        [Fact]
        public void GetLastOrderUpdateDate_HasNoOrderAndItemsUpdateInHistory_ReturnsNull()
        {
            // Arrange
            var orderId = TestHelper.Fixture.Create<Guid>();

            var logsHistory = Array.Empty<OrderHistory>();
            var logsItems = Array.Empty<OrderItemHistory>();

            SetupHistoryRepository(logsHistory, logsItems, null);

            // Act

            var result = _sut.GetOrderLastStatusUpdateDate(orderId);

            // Assert
            result.Should().BeNull();
        }

        [Fact]
        public void GetLastOrderUpdateDate_HasOrderUpdateInHistory_ReturnsOrderUpdateDate()
        {
            // Arrange
            var updateTime = DateTime.Now;

            var orderId = TestHelper.Fixture.Create<Guid>();

            var logsHistory = new OrderHistory[]
            {
                OrderHistory.Create(
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderId,
                    terminalCode: TestHelper.Fixture.Create<string>(),
                    state: TestHelper.Fixture.Create<KitchenOrderState>(),
                    updateTime: updateTime
                )
            };

            var logsItems = Array.Empty<OrderItemHistory>();

            SetupHistoryRepository(logsHistory, logsItems, null);

            // Act
            var result = _sut.GetOrderLastStatusUpdateDate(orderId);

            using (new FluentAssertions.Execution.AssertionScope())
            {
                // Assert
                result.Should().NotBeNull();
                result.Should().Be(updateTime);
            }
        }

        [Fact]
        public void GetLastOrderUpdateDate_HasItemsUpdateInHistory_ReturnsItemsUpdateDate()
        {
            // Arrange
            var updateTime = DateTime.Now;

            var orderId = TestHelper.Fixture.Create<Guid>();
            var itemId = TestHelper.Fixture.Create<Guid>();

            var logsHistory = Array.Empty<OrderHistory>();

            var logsItems = new OrderItemHistory[]
            {
                OrderItemHistory.Create(
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderId,
                    itemId: itemId,
                    terminalCode: TestHelper.Fixture.Create<string>(),
                    state: TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                    updateTime: updateTime
                )
            };

            SetupHistoryRepository(logsHistory, logsItems, null);

            // Act
            var result = _sut.GetOrderLastStatusUpdateDate(orderId);

            using (new FluentAssertions.Execution.AssertionScope())
            {
                // Assert
                result.Should().NotBeNull();
                result.Should().Be(updateTime);
            }
        }

        [Fact]
        public void GetLastOrderUpdateDate_HasOrderAndItemsUpdateInHistory_ReturnsLatestUpdateDate()
        {
            // Arrange
            var updateTimeOrder = DateTime.Now;
            var updateTimeItem = DateTime.Now.AddMinutes(5);

            var orderId = TestHelper.Fixture.Create<Guid>();
            var itemId = TestHelper.Fixture.Create<Guid>();

            var logsHistory = new OrderHistory[]
            {
                OrderHistory.Create
                (
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderId,
                    terminalCode: TestHelper.Fixture.Create<string>(),
                    state: TestHelper.Fixture.Create<KitchenOrderState>(),
                    updateTime: updateTimeOrder
                )
            };

            var logsItems = new OrderItemHistory[] 
            {
                OrderItemHistory.Create
                (
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderId,
                    itemId: itemId,
                    terminalCode: TestHelper.Fixture.Create<string>(),
                    state: TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                    updateTime: updateTimeItem
                )
            };

            SetupHistoryRepository(logsHistory, logsItems, null);

            // Act
            var result = _sut.GetOrderLastStatusUpdateDate(orderId);

            using (new FluentAssertions.Execution.AssertionScope())
            {
                // Assert
                result.Should().NotBeNull();
                result.Should().Be(updateTimeItem);
            }
        }

        #endregion

        #region Private methods

        private void SetupDefaultHistoryRepository()
        {
            var orderId = TestHelper.Fixture.Create<Guid>();
            var itemId = TestHelper.Fixture.Create<Guid>();
            var terminalCode = TestHelper.Fixture.Create<string>();

            var logIds = new OrderHistory[]
            {
                OrderHistory.Create(
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderId,
                    terminalCode: terminalCode,
                    state: TestHelper.Fixture.Create<KitchenOrderState>(),
                    updateTime: TestHelper.Fixture.Create<DateTime>()
                )
            };

            var itemLogIds = new OrderItemHistory[]
            {
                OrderItemHistory.Create(
                    eventId: TestHelper.Fixture.Create<Guid>(),
                    orderId: orderId,
                    itemId: itemId,
                    terminalCode: terminalCode,
                    state: TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                    updateTime: TestHelper.Fixture.Create<DateTime>()
                )
            };

            SetupHistoryRepository(logIds, itemLogIds, null);
        }

        private void SetupOrdersRepository(Order orderData, Order[] ordersData = null)
        {
            _orderRepositoryMock
                .Setup(r => r.GetOrderWithItems(It.IsAny<Guid>()))
                .Returns(orderData)
                .Verifiable();

            _orderRepositoryMock
                .Setup(r => r.GetOrdersWithItems(It.IsAny<IEnumerable<Guid>>()))
                .Returns(ordersData)
                .Verifiable();
        }

        private static OrderItem CreateOrderItemData()
        {
            return OrderItem.Create
            (
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<decimal>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                false,
                false
            );
        }

        private static Order CreateOrderData()
        {
            return Order.Create
            (
                orderId: TestHelper.Fixture.Create<Guid>(),
                number: TestHelper.Fixture.Create<int>(),
                status: TestHelper.Fixture.Create<OrderStatus>(),
                state: TestHelper.Fixture.Create<KitchenOrderState>(),
                skipCar: TestHelper.Fixture.Create<bool>()
            );
        }
#if LEGACY_API
        private static EventContext CreateEventContext()
        {
            return new EventContext
            (
                eventId: TestHelper.Fixture.Create<Guid>(),
                kitchenOrder: ModelsHelper.CreateKitchenOrder(),
                order: null                
            );
        }

        private static BumpContext CreateCompletedNonEmptyBumpContext()
        {
            var updates = new[]
            {
                new OrderItemUpdate
                (
                    itemId: TestHelper.Fixture.Create<Guid>(),
                    status: TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>()
                )
            };

            var bumpContext = CreateBumpContext();
            bumpContext.Update
            (
                state: TestHelper.Fixture.Create<KitchenOrderState>(),
                items: updates
            );

            return bumpContext;
        }

        private static BumpContext CreateBumpContext()
        {
            return new BumpContext
            (
                kitchenOrderId: TestHelper.Fixture.Create<Guid>(),
                orderClosed: TestHelper.Fixture.Create<bool>(),
                orderTerminalCode: TestHelper.Fixture.Create<string>()
            );
        }

        private static TerminalRoutingContext CreateTerminalRoutingContext()
        {
            var itemRoutingInfo = new[]
            {
                new OrderItemRoutingInfo
                (
                    id: TestHelper.Fixture.Create<Guid>(),
                    status: TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus?>()
                )
            };

            var routingInfo = new[]
            {
                new TerminalRoutingInfo
                (
                    terminalCode:TestHelper.Fixture.Create<string>(),
                    terminalCodeKitchenOrderState: TestHelper.Fixture.Create<KitchenOrderState?>(),
                    kitchenOrderTitle: TestHelper.Fixture.Create<string>(),
                    itemRoutingInfos: itemRoutingInfo,
                    false
                )
            };

            return new TerminalRoutingContext
            (
                routingInfos: routingInfo
            );
        }

        private static QueueContext CreateQueueContext()
        {
            return new QueueContext(Array.Empty<Models.Balancer.QueueByQueueType>());
        }

        private static OrderContext CreateDefaultOrderContext()
        {
            return new OrderContext
            (
                orderId: TestHelper.Fixture.Create<Guid>(),
                orderId71: TestHelper.Fixture.Create<Guid>(),
                orderNumber: TestHelper.Fixture.Create<int>(),
                orderStatus: OrderStatus.New,
                orderState: KitchenOrderState.NotPreparing,
                orderTerminalCode: TestHelper.Fixture.Create<string>(),
                isNew: true,
                isCorrectionPrinted: false,
                kitchenIds: Array.Empty<Guid>(),
                kitchenOrderId71: TestHelper.Fixture.Create<Guid>(),
                processingStatus: default(KitchenOrderProcessingStatus),
                items: new[] { CreateDefaulOrderItem() },
                null
            );
        }

        private static Models.Dto.KitchenOrderItem CreateDefaulOrderItem()
        {
            return new Models.Dto.KitchenOrderItem
            (
                orderId: TestHelper.Fixture.Create<Guid>(),
                mainOrderId: TestHelper.Fixture.Create<Guid?>(),
                terminalCode: TestHelper.Fixture.Create<string>(),
                id: TestHelper.Fixture.Create<Guid>(),
                kitchenOrderItemStatus: KitchenOrderItemProcessingStatus.Idle,
                oldKitchenOrderItemId: TestHelper.Fixture.Create<Guid>(),
                dishAmount: 1,
                isDishSentComplete: false,
                isCooking: false,
                isOnDelivery: false,
                isNew: false
            );
        }

#endif
        #endregion
    }
}
