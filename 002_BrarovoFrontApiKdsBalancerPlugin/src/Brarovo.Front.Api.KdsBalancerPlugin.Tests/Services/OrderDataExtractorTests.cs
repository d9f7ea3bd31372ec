/*
 * Tests OrderDataExtractor.ExtractOrderData, which takes an event context and an optional bump
 * context and returns a tuple whose third element, the order context, is what each test inspects.
 * Every test stubs the order repository with a stored Order or null, and stubs the external
 * skip-car lookup, before calling it. The cases cover a missing stored order and the external
 * skip-car answer winning over the stored flag. They also check that the kitchen state changes
 * only for a non-null bump state, that new kitchen items are added to the stored order, and that
 * payment type ids are taken from the order's payments.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

using System;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using KdsBalancerPlugin.Models.Context;
using KdsBalancerPlugin.Models.Dto;
using KdsBalancerPlugin.Models.Dto.Bump;
using KdsBalancerPlugin.Models.Entities;
using KdsBalancerPlugin.Models.Enums;
using KdsBalancerPlugin.Services;
using KdsBalancerPlugin.Services.Contracts;
using KdsBalancerPlugin.Services.Repositories.Contracts;
using KdsBalancerPlugin.Tests.Helpers;
using KdsBalancerPlugin.Tests.Mocks;
using Data.Orders;
using Moq;
using Xunit;

public sealed partial class OrderDataExtractorTests
{
    /// <summary>
    /// The mocks are fresh for each test because xUnit builds a new instance of the class per test,
    /// so setups never carry over between cases.
    /// </summary>
    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<IOrderRepository> _orderRepositoryMock;
    private readonly Mock<IExternalDataManager> _externalDataManagerMock;
    private readonly OrderDataExtractor _sut;

    public OrderDataExtractorTests()
    {
        _loggerMock = new Mock<IPluginLogger>();
        _orderRepositoryMock = new Mock<IOrderRepository>();
        _externalDataManagerMock = new Mock<IExternalDataManager>();
        // The real system clock is passed rather than a controllable one, so these tests do not
        // fix the time the extractor sees.
        _sut = new OrderDataExtractor(_loggerMock.Object, _orderRepositoryMock.Object,
            _externalDataManagerMock.Object, TimeProvider.System);
    }

    /// <summary>
    /// A null stored order must still yield an order context rather than a null result or an
    /// exception.
    /// </summary>
    [Fact]
    public void ExtractOrderData_NullOrderData_ReturnsOrderContext()
    {
        // Arrange
        SetupOrderRepository(null);
        SetupExternalDataManager(false);

        BumpContext bumpContext = CreateBumpContext();
        EventContext eventContext = CreateEventContext();

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, bumpContext);

        // Assert
        orderContext.Should().NotBeNull();
    }

    [Fact]
    public void ExtractOrderData_NotNullOrderData_ReturnsOrderContext()
    {
        // Arrange
        var orderData = CreateOrderData();
        SetupOrderRepository(orderData);
        SetupExternalDataManager(false);

        BumpContext bumpContext = CreateBumpContext();
        EventContext eventContext = CreateEventContext();

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, bumpContext);

        // Assert
        orderContext.Should().NotBeNull();
    }

    /// <summary>
    /// Also verifies that the external skip-car lookup is called exactly once per extraction, with
    /// any Guid and string.
    /// </summary>
    [Fact]
    public void ExtractOrderData_SkipCarValueExists_ReturnsCorrectSkipCarValue()
    {
        // Arrange
        const bool skipCar = true;
        var orderData = CreateOrderData();
        // The stored flag is false and the external stub returns true, so a true result can only
        // come from the external lookup.
        orderData.SetSkipCarStatus(false);
        SetupOrderRepository(orderData);
        SetupExternalDataManager(skipCar);

        BumpContext bumpContext = CreateBumpContext();
        EventContext eventContext = CreateEventContext();

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, bumpContext);

        // Assert
        _externalDataManagerMock.Verify(m=>m.IsSkipCar(It.IsAny<Guid>(), It.IsAny<string>()), Times.Once);
        orderContext.SkipCar.Should().Be(skipCar);
    }

    [Fact]
    public void ExtractOrderData_BumpContextNull_DoNotUpdateOrderStatus()
    {
        // Arrange
        var expectedState = KitchenOrderState.Queued;
        var orderData = CreateOrderData();
        // UpdateState replaces the random state AutoFixture picked in CreateOrderData with a known
        // one, so the assertion has a fixed value to compare against.
        orderData.UpdateState(expectedState);
        orderData.SetSkipCarStatus(false);
        SetupOrderRepository(orderData);
        SetupExternalDataManager(false);

        EventContext eventContext = CreateEventContext();

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, null);

        //Assert
        orderContext.State.Should().Be(expectedState);
    }
        
    [Fact]
    public void ExtractOrderData_BumpContextOrderStateNull_DoNotUpdateOrderStatus()
    {
        // Arrange
        var expectedState = KitchenOrderState.Queued;
        var orderData = CreateOrderData();
        orderData.UpdateState(expectedState);
        orderData.SetSkipCarStatus(false);
        SetupOrderRepository(orderData);
        SetupExternalDataManager(false);

        BumpContext bumpContext = CreateBumpContext();
        // A null state with no item updates is the case the extractor must treat as no state
        // change.
        bumpContext.Update(null, Array.Empty<OrderItemUpdate>());
            
        EventContext eventContext = CreateEventContext();

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, bumpContext);

        //Assert
        orderContext.State.Should().Be(expectedState);
    }

    [Fact]
    public void ExtractOrderData_BumpContextOrderStatusNotNull_UpdateOrderStatus()
    {
        // Arrange
        var expectedState = KitchenOrderState.Queued;
        var newState = KitchenOrderState.Completed;
        var orderData = CreateOrderData();
        orderData.UpdateState(expectedState);
        orderData.SetSkipCarStatus(false);
        SetupOrderRepository(orderData);
        SetupExternalDataManager(false);

        BumpContext bumpContext = CreateBumpContext();
        // Completed differs from the Queued starting state, so the assertion tells an applied
        // update apart from an untouched one.
        bumpContext.Update(newState, Array.Empty<OrderItemUpdate>());
            
        EventContext eventContext = CreateEventContext();

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, bumpContext);

        // Assert
        orderContext.State.Should().Be(newState);
    }

    /// <summary>
    /// The assertion reads orderData itself, so it passes only if the extractor adds the item to
    /// the same instance the repository stub returns.
    /// </summary>
    [Fact]
    public void ExtractOrderData_HasNewItems_ShouldAddToOrderData()
    {
        // Arrange
        var expectedState = KitchenOrderState.Queued;
        var newState = KitchenOrderState.Completed;
        var orderData = CreateOrderData();
        orderData.UpdateState(expectedState);
        orderData.SetSkipCarStatus(false);
        SetupOrderRepository(orderData);
        SetupExternalDataManager(false);

        BumpContext bumpContext = CreateBumpContext();
        bumpContext.Update(newState, Array.Empty<OrderItemUpdate>());
            
        EventContext eventContext = CreateEventContext();
            
        // The order mock carries one payment, and CreateOrderItemMock sets the item's
        // BaseOrderItemId to this order's Id.
        var order = CreateOrderMock();
        var orderItem = CreateOrderItemMock(order.Id);
        var kitchenOrder = CreateKitchenOrder(order, orderItem);
            
        // Replacing the event context's kitchen order and order makes the new item part of the
        // incoming kitchen data the extractor reads.
        eventContext.SetKitchenOrder(kitchenOrder);
        eventContext.SetOrder(order);

        // Act
        (EventContext _, BumpContext _, OrderContext _) = 
            _sut.ExtractOrderData(eventContext, bumpContext);

        // Assert
        orderData.OrderItems.Any(i=>i.Id == orderItem.Id).Should().BeTrue();
    }
        
    /// <summary>
    /// With no bump context, PaymentTypeIds must equal exactly the single payment's type Id, and
    /// the Single() call in the assertion also fails if the mock held more than one payment.
    /// </summary>
    [Fact]
    public void ExtractOrderData_OrderHasPayments_ReturnsPaymentTypeIds()
    {
        // Arrange
        SetupOrderRepository(CreateOrderData());
        SetupExternalDataManager(false);

        var order = CreateOrderMock();
        EventContext eventContext = CreateEventContext();
        eventContext.SetOrder(order);

        // Act
        (EventContext _, BumpContext _, OrderContext orderContext) = 
            _sut.ExtractOrderData(eventContext, null);

        // Assert
        orderContext.PaymentTypeIds.Should().Equal(order.Payments.Single().Type.Id);
    }

    // Helpers
    private void SetupExternalDataManager(bool skipCar)
    {
        // It.IsAny matches every order id and string, so the stub answers the same whichever order
        // the extractor asks about.
        _externalDataManagerMock.Setup(m => 
            m.IsSkipCar(It.IsAny<Guid>(), It.IsAny<string>())).Returns(skipCar);
    }
        
    private static BumpContext CreateBumpContext()
    {
        // Each bump context gets a random Guid and string, with its boolean argument fixed to
        // false.
        return new BumpContext(TestHelper.Fixture.Create<Guid>(), false, TestHelper.Fixture.Create<string>());
    }
        
    private static KitchenOrderMock CreateKitchenOrder(
        Data.Orders.IOrder order,
        Data.Kitchen.IKitchenOrderProductItem item)
    {
        // The kitchen order is built from the given order, and its OrderType is copied from that
        // order so both describe the same order type.
        var kitchenOrder = ModelsHelper.CreateKitchenOrder(order);
        kitchenOrder.OriginName = TestHelper.Fixture.Create<string>();
        kitchenOrder.OrderType = order.OrderType;
        kitchenOrder.AddItem(item);

        return kitchenOrder;
    }

    private static EventContext CreateEventContext(
        OrderStatus status = OrderStatus.New,
        bool isPaid = false)
    {
        // The default kitchen order gets a random origin name and is paired with an order built
        // for the given status and paid flag.
        var kitchenOrder = ModelsHelper.CreateKitchenOrder();
        kitchenOrder.OriginName = TestHelper.Fixture.Create<string>();
            
        return new EventContext(
            TestHelper.Fixture.Create<Guid>(),
            kitchenOrder,
            ModelsHelper.CreateOrder(status, isPaid));
    }

    private static Order CreateOrderData()
    {
        // Every field comes from AutoFixture, including the state and skip-car flag, so tests that
        // assert on these set them explicitly afterwards.
        return Order.Create(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(),
            TestHelper.Fixture.Create<OrderStatus>(),
            TestHelper.Fixture.Create<KitchenOrderState>(),
            TestHelper.Fixture.Create<bool>());
    }
        
    private static OrderMock CreateOrderMock()
    {
        // This payment type Id is the value the payment test expects to find in PaymentTypeIds.
        var paymentTypeMock = new Mock<Data.Payments.IPaymentType>();
        paymentTypeMock.SetupGet(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());

        var paymentItem = new Mock<Data.Payments.IPaymentItem>();
        paymentItem.SetupGet(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
        paymentItem.SetupGet(p => p.Status).Returns(TestHelper.Fixture.Create<PaymentStatus>());
        paymentItem.SetupGet(p => p.Sum).Returns(TestHelper.Fixture.Create<decimal>());
        paymentItem.SetupGet(p => p.Type).Returns(paymentTypeMock.Object);

        var orderTypeMock = new Mock<Data.Organization.IOrderType>();
        orderTypeMock.SetupGet(t => t.Id).Returns(TestHelper.Fixture.Create<Guid>());
            
        // ProcessedPaymentsSum and ResultSum are fixed, while the single payment item has a random
        // status and sum.
        return new OrderMock
        {
            Id = TestHelper.Fixture.Create<Guid>(),
            OrderType = orderTypeMock.Object,
            Status = TestHelper.Fixture.Create<OrderStatus>(),
            ProcessedPaymentsSum = 0,
            ResultSum = 2,
            Payments = [paymentItem.Object]
        };
    }
    
    private static KitchenOrderProductItemMock CreateOrderItemMock(Guid orderId)
    {
        // Product id, name and number are stubbed with random values so the item exposes a fully
        // populated product.
        var productMock = new Mock<Data.Assortment.IProduct>();
        productMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
        productMock.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());
        productMock.Setup(p => p.Number).Returns(TestHelper.Fixture.Create<string>());

        // BaseOrderItemId links the item to the order passed in, and the item starts Idle in its
        // own kitchen section.
        KitchenOrderProductItemMock orderItem = new ()
        {
            Id = TestHelper.Fixture.Create<Guid>(),
            BaseOrderItemId = orderId,
            Kitchen = new RestaurantSectionMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
            },
            ProcessingStatus = Data.Kitchen.KitchenOrderItemProcessingStatus.Idle,
            Amount = TestHelper.Fixture.Create<int>(),
            Product = productMock.Object
        };

        return orderItem;
    }
}
