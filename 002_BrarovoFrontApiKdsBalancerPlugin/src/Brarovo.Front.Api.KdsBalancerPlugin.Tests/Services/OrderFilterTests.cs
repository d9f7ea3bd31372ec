using System;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    /// <summary>
    /// Tests for OrderFilter. xUnit builds a new instance of this class for each test, so the
    /// filter and its mocks start fresh every time. Any state the filter keeps from a first
    /// FilterOrder call only lasts within one test.
    /// </summary>
    public sealed class OrderFilterTests
    {
        private readonly Mock<IPluginLogger> _loggerMock;
        private readonly Mock<IOrderDataExtractor> _orderDataExtractorMock;
        private readonly Mock<IPluginContextService> _pluginContextServiceMock;
        private readonly OrderFilter _sut;

        public OrderFilterTests()
        {
            _loggerMock = new Mock<IPluginLogger>();
            _orderDataExtractorMock = new Mock<IOrderDataExtractor>();
            _pluginContextServiceMock = new Mock<IPluginContextService>();

            // Constructor argument order is logger, plugin context service, then data extractor.
            // This is not the order the fields are declared in.
            _sut = new OrderFilter(_loggerMock.Object, _pluginContextServiceMock.Object, _orderDataExtractorMock.Object);
        }

        [Fact]
        public void FilterOrder_NullOrderGiven_AbortProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();
            // The event context has no order, and SetupPluginContext below also returns null for
            // the order lookup. The order is therefore missing from both sources, and the filter
            // is expected to abort.
            eventContext.SetOrder(null);

            //Given order mock
            OrderMock order = CreateOrderMock();

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(null, kitchenOrder);

            //Act
            _sut.FilterOrder(eventContext, messageContext);

            //Assert
            eventContext.AbortProcessing.Should().BeTrue();
        }

        [Fact]
        public void FilterOrder_NullKitchenOrderGiven_AbortProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);

            eventContext.SetOrder(order);

            //Setup data
            SetupOrderDataExtractor(orderData);
            // An order is available here, but the kitchen order lookup returns null. That alone
            // must abort processing.
            SetupPluginContext(order, null);

            //Act
            _sut.FilterOrder(eventContext, messageContext);

            //Assert
            eventContext.AbortProcessing.Should().BeTrue();
        }

        [Fact]
        public void FilterOrder_EmptyOrderId_AbortProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            // Guid.Empty as the base order id must abort processing even though the plugin context
            // returns both orders and the stored data has a matching item.
            kitchenOrder.BaseOrderId = Guid.Empty;

            eventContext.SetKitchenOrder(kitchenOrder);
            // The order is cleared on the context, but the mock still returns one from the lookup.
            // This keeps the empty base order id as the only reason to abort.
            eventContext.SetOrder(null);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Act
            _sut.FilterOrder(eventContext, messageContext);

            //Assert
            eventContext.AbortProcessing.Should().BeTrue();
        }

        [Fact]
        public void FilterOrder_NullOrderData_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            // The extractor is set to return null below, so the filter gets no stored data at all.
            // With nothing to compare against, processing must continue.
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(null);
            SetupPluginContext(order, kitchenOrder);

            //Act
            _sut.FilterOrder(eventContext, messageContext);

            //Assert
            eventContext.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_OrderStatusChanged_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            // Stored status New against current status Bill. A status change alone must let
            // processing continue.
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            // Differs from the New status stored in orderData above.
            order.Status = OrderStatus.Bill;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Act
            _sut.FilterOrder(eventContext, messageContext);

            //Assert
            eventContext.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_ClosedOrderWasPaid_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.Closed);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            // Stored and current status are both Closed. The equal sums below (1 and 1) mark the
            // order as fully paid, and processing must still continue.
            order.Status = OrderStatus.Closed;
            order.ProcessedPaymentsSum = 1;
            order.ResultSum = 1;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Act
            _sut.FilterOrder(eventContext, messageContext);

            //Assert
            eventContext.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_SameRevisionOrder_AbortProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            // Only the kitchen order is replaced. The order comes from CreateEventContext, while
            // the mocked lookup still returns the test's order.
            eventContext2.SetKitchenOrder(kitchenOrder);
            // The revision is still 10 and nothing else has changed, so the repeat must abort.
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeTrue();
        }

        [Fact]
        public void FilterOrder_OlderRevisionOrder_AbortProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);
            // Revision drops from 10 to 9. An older revision than one already seen must abort.
            kitchenOrder.Revision--;

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeTrue();
        }

        [Fact]
        public void FilterOrder_HasNewItems_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);
            // Revision 10 to 11 plus an item absent from the stored data must pass.
            kitchenOrder.Revision++;

            //Add new order item
            KitchenOrderProductItemMock newOrderItem = CreateOrderItemMock(order.Id);
            // This item has a fresh id with no matching entry in orderData.
            kitchenOrder.AddItem(newOrderItem);

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_HasUpdatedStatusItems_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);
            // Set explicitly so the first call records Idle, and the change to Served below is a
            // real transition.
            orderItem.ProcessingStatus = KitchenOrderItemProcessingStatus.Idle;

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);

            //Increment revision and update existing order item state
            kitchenOrder.Revision++;
            // This mutates the item already inside kitchenOrder, so the second call sees the same
            // item id with a new processing status.
            orderItem.ProcessingStatus = KitchenOrderItemProcessingStatus.Served;

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_HasUpdatedDeletedItems_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);
            // Starts not deleted, so flipping to true below is a change against the recorded
            // state.
            orderItem.Deleted = false;

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);

            //Increment revision and update existing order item state
            kitchenOrder.Revision++;
            // Same item id, only the Deleted flag differs from what the first call saw.
            orderItem.Deleted = true;

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_DataHasMissingItems_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);
            orderItem.Deleted = false;

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);

            //Increment revision and update existing order item state (and removed item from data)
            kitchenOrder.Revision++;
            // Stored data now has no entry for the kitchen order's item. That mismatch must let
            // processing continue.
            orderData.OrderItems.Clear();

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_HasNoItemChanges_AbortProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);
            orderItem.Deleted = false;

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);
            // The revision is bumped with no change to items, status or payment. A higher revision
            // alone must still abort.
            kitchenOrder.Revision++;

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeTrue();
        }

        [Fact]
        public void FilterOrder_HasUpdatedInseparableModifier_PassProcessing()
        {
            //Given order data
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);

            //Given processing context
            BumpContext messageContext = CreateBumpContext();

            //Given event context
            EventContext eventContext = CreateEventContext();

            //Given order mock
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;

            //Given kitchen order item mock
            KitchenOrderProductItemMock orderItem = CreateOrderItemMock(order.Id);
            orderItem.Deleted = false;

            // The modifier belongs to the product item and is also added to the stored data under
            // its own id below.
            KitchenOrderModifierItemMock orderItemModifier = CreateOrderItemModifier(order.Id);
            orderItem.AddModifier(orderItemModifier);

            //Given kitchen order with items mock
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, orderItem);
            eventContext.SetKitchenOrder(kitchenOrder);
            eventContext.SetOrder(order);

            //Add order item data
            OrderItem orderItemData = OrderItem.Create(
                orderItem.Id,
                order.Id,
                orderItem.Product.Id,
                orderItem.Amount,
                orderItem.Product.Name,
                orderItem.ProcessingStatus,
                orderItem.Deleted,
                false);
            orderData.AddItem(orderItemData);

            OrderItem orderItemModifierData = OrderItem.Create(
                orderItemModifier.Id,
                order.Id,
                orderItemModifier.Product.Id,
                orderItemModifier.Amount,
                orderItemModifier.Product.Name,
                orderItemModifier.ProcessingStatus,
                orderItemModifier.Deleted,
                orderItemModifier.IsSeparate);
            // The stored data holds the modifier as a separate OrderItem with IsSeparate false.
            orderData.AddItem(orderItemModifierData);

            //Setup data
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);

            //Call first time to set up an expectation
            _sut.FilterOrder(eventContext, messageContext);

            //Increment revision and update existing inseparable modifier state
            kitchenOrder.Revision++;
            // Toggling Deleted on the inseparable modifier is the only change besides the
            // revision. It must count as an item change and pass.
            orderItemModifier.Deleted = !orderItemModifier.Deleted;

            //Act #2
            EventContext eventContext2 = CreateEventContext();
            eventContext2.SetKitchenOrder(kitchenOrder);
            _sut.FilterOrder(eventContext2, messageContext);

            //Assert
            eventContext2.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_BumpOfSameRevision_PassProcessing()
        {
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, CreateOrderItemMock(order.Id));
            Order orderData = CreateOrderData();
            orderData.UpdateOrderStatus(OrderStatus.New);
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);
            // A null bump context is how these tests feed a plain event. The first call only
            // records revision 10.
            _sut.FilterOrder(new EventContext(Guid.NewGuid(), kitchenOrder), null);

            EventContext eventContext = new EventContext(Guid.NewGuid(), kitchenOrder);
            // Same revision as the recorded call, but this bump context carries the kitchen
            // order's own id. Unlike the same-revision tests, it must pass.
            _sut.FilterOrder(eventContext, new BumpContext(kitchenOrder.Id, false, "KDS1"));

            eventContext.AbortProcessing.Should().BeFalse();
        }

        [Fact]
        public void FilterOrder_OpenOrderPaid_PassProcessingUntilSavedAsClosed()
        {
            OrderMock order = CreateOrderMock();
            order.Status = OrderStatus.New;
            KitchenOrderMock kitchenOrder = CreateKitchenOrder(order, CreateOrderItemMock(order.Id));
            // Stored data uses the kitchen order's id and number with status New and state Queued,
            // and its single item reuses the kitchen item's id. The stored data therefore mirrors
            // the current order, and only payment changes between calls.
            Order orderData = Order.Create(kitchenOrder.Id, kitchenOrder.Number, OrderStatus.New, KitchenOrderState.Queued, false);
            orderData.AddItem(OrderItem.Create(kitchenOrder.Items[0].Id, order.Id, Guid.NewGuid(), 1, "item",
                KitchenOrderItemProcessingStatus.Idle, false, false));
            SetupOrderDataExtractor(orderData);
            SetupPluginContext(order, kitchenOrder);
            _sut.FilterOrder(new EventContext(Guid.NewGuid(), kitchenOrder), null);

            // Makes the sums equal (2 and 2 from CreateOrderMock), so the still-open order is now
            // fully paid.
            order.ProcessedPaymentsSum = order.ResultSum;
            EventContext paymentEvent = new EventContext(Guid.NewGuid(), kitchenOrder);
            _sut.FilterOrder(paymentEvent, null);
            // Mutates the instance the extractor mock returns, so the next call sees the stored
            // order as Closed.
            orderData.UpdateOrderStatus(OrderStatus.Closed);
            EventContext laterEvent = new EventContext(Guid.NewGuid(), kitchenOrder);
            _sut.FilterOrder(laterEvent, null);

            // The payment on an open order must pass once. After the stored data records Closed, a
            // later event with nothing else changed must abort.
            paymentEvent.AbortProcessing.Should().BeFalse();
            laterEvent.AbortProcessing.Should().BeTrue();
        }

        #region Helpers

        /// <summary>
        /// Matches any kitchen order, and Returns hands back the same Order instance on every call.
        /// Tests that change orderData after setup (UpdateOrderStatus, OrderItems.Clear) rely on
        /// the filter seeing those changes on the next call.
        /// </summary>
        private void SetupOrderDataExtractor(Order orderData)
        {
            _orderDataExtractorMock
                .Setup(r => r.GetOrderData(It.IsAny<IKitchenOrder>()))
                .Returns(orderData)
                .Verifiable();
        }

        /// <summary>
        /// Both lookups match any Guid, so the ids carried by the event and bump contexts never
        /// need to line up with the mocked orders. A null argument makes the matching lookup return
        /// null.
        /// </summary>
        private void SetupPluginContext(IOrder order, IKitchenOrder kitchenOrder)
        {
            _pluginContextServiceMock
                .Setup(s => s.TryGetOrderById(It.IsAny<Guid>()))
                .Returns(order)
                .Verifiable();

            _pluginContextServiceMock
                .Setup(s => s.TryGetKitchenOrderById(It.IsAny<Guid>()))
                .Returns(kitchenOrder)
                .Verifiable();
        }
        
        /// <summary>
        /// The kitchen order id here is a random Guid, so it will not equal the id of the kitchen
        /// order under test. The same-revision tests abort with this context.
        /// FilterOrder_BumpOfSameRevision passes only when it builds a bump context with the
        /// order's own id.
        /// </summary>
        private static BumpContext CreateBumpContext()
        {
            return new BumpContext(
                TestHelper.Fixture.Create<Guid>(),
                false,
                TestHelper.Fixture.Create<string>());
        }
        
        private static KitchenOrderMock CreateKitchenOrder(IOrder order, IKitchenOrderProductItem item)
        {
            KitchenOrderMock kitchenOrder = ModelsHelper.CreateKitchenOrder(order);
            kitchenOrder.OriginName = TestHelper.Fixture.Create<string>();
            kitchenOrder.OrderType = order.OrderType;
            // Revision 10 is the baseline for the revision tests: Revision++ gives 11 (newer),
            // Revision-- gives 9 (older).
            kitchenOrder.Revision = 10;
            kitchenOrder.AddItem(item);

            return kitchenOrder;
        }
        
        /// <summary>
        /// Builds its own unrelated kitchen order and an order with status New, unpaid by default.
        /// Tests replace these through SetKitchenOrder and SetOrder when the filter must see the
        /// test's objects.
        /// </summary>
        private static EventContext CreateEventContext(bool isPaid = false)
        {
            KitchenOrderMock kitchenOrder = ModelsHelper.CreateKitchenOrder();
            kitchenOrder.OriginName = TestHelper.Fixture.Create<string>();

            return new EventContext(
                TestHelper.Fixture.Create<Guid>(),
                kitchenOrder,
                ModelsHelper.CreateOrder(OrderStatus.New, isPaid));
        }

        /// <summary>
        /// Status, state and the final flag are random. Tests whose outcome depends on the stored
        /// status set it afterwards with UpdateOrderStatus.
        /// </summary>
        private static Order CreateOrderData()
        {
            return Order.Create(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                TestHelper.Fixture.Create<OrderStatus>(),
                TestHelper.Fixture.Create<KitchenOrderState>(),
                TestHelper.Fixture.Create<bool>());
        }

        /// <summary>
        /// ProcessedPaymentsSum 0 against ResultSum 2 leaves the order unpaid. Tests mark it paid
        /// by making the two sums equal. Status is random, so tests that depend on it set it
        /// explicitly.
        /// </summary>
        private static OrderMock CreateOrderMock()
        {
            var payment = new Mock<IPaymentType>();
            payment.SetupGet(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());

            var paymentItem = new Mock<IPaymentItem>();
            paymentItem.SetupGet(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            paymentItem.SetupGet(p => p.Status).Returns(TestHelper.Fixture.Create<PaymentStatus>());
            paymentItem.SetupGet(p => p.Sum).Returns(TestHelper.Fixture.Create<decimal>());
            paymentItem.SetupGet(p => p.Type).Returns(payment.Object);

            var orderType = new Mock<IOrderType>();
            orderType.SetupGet(t => t.Id).Returns(TestHelper.Fixture.Create<Guid>());

            return new OrderMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                OrderType = orderType.Object,
                Status = TestHelper.Fixture.Create<OrderStatus>(),
                ProcessedPaymentsSum = decimal.Zero,
                ResultSum = 2,
                Payments = new IPaymentItem[] { paymentItem.Object }
            };
        }

        /// <summary>
        /// Every item starts Idle with Amount 1, and its product has random id, name and number.
        /// Tests copy these values into OrderItem.Create so the stored data matches the kitchen
        /// item exactly.
        /// </summary>
        private static KitchenOrderProductItemMock CreateOrderItemMock(Guid orderId)
        {
            var product = new Mock<IProduct>();
            product.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            product.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());
            product.Setup(p => p.Number).Returns(TestHelper.Fixture.Create<string>());

            return new KitchenOrderProductItemMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderItemId = orderId,
                Kitchen = new RestaurantSectionMock { Id = TestHelper.Fixture.Create<Guid>() },
                ProcessingStatus = KitchenOrderItemProcessingStatus.Idle,
                Amount = 1,
                Product = product.Object,
                PrintTime = DateTime.Now
            };
        }

        /// <summary>
        /// Same shape as a product item, but it carries IsSeparate, which the inseparable-modifier
        /// test copies into the stored data.
        /// </summary>
        private static KitchenOrderModifierItemMock CreateOrderItemModifier(Guid orderId)
        {
            var product = new Mock<IProduct>();
            product.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            product.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());
            product.Setup(p => p.Number).Returns(TestHelper.Fixture.Create<string>());

            return new KitchenOrderModifierItemMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderModifierId = orderId,
                Amount = 1,
                Product = product.Object,
                ProcessingStatus = KitchenOrderItemProcessingStatus.Idle,
                Deleted = false,
                IsSeparate = false, // Inseparable modifier
                Kitchen = new RestaurantSectionMock { Id = TestHelper.Fixture.Create<Guid>() }
            };
        }

        #endregion
    }
}
