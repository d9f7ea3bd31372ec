/*
 * Integration tests for the order repository: each test builds orders from AutoFixture data,
 * writes them through the repository and reads them back, usually comparing the whole object graph
 * with a one-second tolerance on DateTime members. xUnit creates a new class instance per test, so
 * the repository is rebuilt each time. Its database context and logger mock come from the fixture.
 * Every order and item gets a fresh Guid, so a lookup sees only the data its own test wrote, even
 * though rows stay in that context.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoFixture;
using FluentAssertions;
using Helpers;
using KdsBalancerPlugin.Services.Repositories;
using KdsBalancerPlugin.Services.Repositories.Contracts;
using Repositories.Base;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection are not run in parallel with each other.
/// </summary>
[Collection("Repository collection")]
public sealed class OrderRepositoryTests
{
    private readonly IOrderRepository _sut;

    public OrderRepositoryTests(RepositoryFixture repositoryFixture)
    {
        // The logger is the fixture's mock object, so repository logging has no external effect.
        _sut = new OrderRepository(repositoryFixture.DbContext, repositoryFixture.LoggerMock.Object);
    }

    [Fact]
    public void AddAndGetOrder_AddingAndGettingOrderSuccessfully()
    {
        // Arrange
        var orderData = CreateOrderDataWithItems();
        // Act
        _sut.Add(orderData);
        // The read-back must return the order with its three items. BeEquivalentTo compares
        // members by value, and DateTime members may differ by up to 1000 ms.
        var orderDataResult = _sut.GetOrderWithItems(orderData.Id);
        // Assert
        orderDataResult.Should().BeEquivalentTo(orderData, options => options
            .Using<DateTime>(ctx => ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000))).WhenTypeIs<DateTime>());
    }

    [Fact]
    public void AddAndGetOrderWithNoItems_AddingAndGettingOrderSuccessfully()
    {
        // Arrange
        var orderData = CreateOrderDataWithNoItems();
        // Act
        _sut.Add(orderData);
        // The expected order has an empty item collection, so the read-back must return an order
        // with no items rather than fail to match.
        var orderDataResult = _sut.GetOrderWithItems(orderData.Id);
        // Assert
        orderDataResult.Should().BeEquivalentTo(orderData, options => options
            .Using<DateTime>(ctx => ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000))).WhenTypeIs<DateTime>());
    }

    /// <summary>
    /// No order was written with this new Guid, so the lookup must return null rather than throw.
    /// </summary>
    [Fact]
    public void GetOrderData_EmptyResult_ReturnNull()
    {
        // Act
        var result = _sut.GetOrderWithItems(Guid.NewGuid());
        // Assert
        result.Should().BeNull();
    }

    [Fact]
    public void GetOrdersData_HaveData_CorrectOrdersData()
    {
        // Arrange
        var ordersData = CreateMultipleOrdersData(3);
        // Each of the three orders is added separately before the batch lookup by all three ids.
        foreach (var orderData in ordersData)
            _sut.Add(orderData);
        // Act
        var result = _sut.GetOrdersWithItems(ordersData.Select(od => od.Id));
        // Assert
        result.Should().BeEquivalentTo(ordersData, options => options
            .Using<DateTime>(ctx => ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000))).WhenTypeIs<DateTime>());
    }

    /// <summary>
    /// CreateMany yields new Guids that no test wrote, so the result must be an empty collection,
    /// not null.
    /// </summary>
    [Fact]
    public void GetOrdersData_HaveNoData_ReturnEmptyArray()
    {
        // Act
        var result = _sut.GetOrdersWithItems(TestHelper.Fixture.CreateMany<Guid>());
        // Assert
        result.Should().BeEmpty();
    }

    [Fact]
    public void UpdateOrderData_NewOrder_UpdateOrder()
    {
        // Arrange
        var orderData = CreateOrderDataWithItems();
        // Act
        _sut.Add(orderData);
        // Changes made after Add, to the order and to its first item, only match the read-back if
        // Update persists all of them.
        orderData.UpdateState(Models.Enums.KitchenOrderState.ReadyForCooking);
        orderData.SetSkipCarStatus(false);
        var orderItemData = orderData.OrderItems.First();
        orderItemData.UpdateStatus(Data.Kitchen.KitchenOrderItemProcessingStatus.Served);
        orderItemData.Delete();
        _sut.Update(orderData);
        var orderDataResult = _sut.GetOrderWithItems(orderData.Id);
        // Assert
        orderDataResult.Should().BeEquivalentTo(orderData, options => options
            .Using<DateTime>(ctx => ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000))).WhenTypeIs<DateTime>());
    }

    [Fact]
    public void UpdateOrderData_ItemAdded_ItemSaved()
    {
        var orderData = CreateOrderDataWithItems();
        _sut.Add(orderData);
        // The one new item plus the three from the helper gives the expected count of 4, so Update
        // must insert new items as well as change existing ones.
        orderData.AddItem(Models.Entities.OrderItem.Create(Guid.NewGuid(), orderData.Id, Guid.NewGuid(), 1, "Chef's", default, false, false));
        _sut.Update(orderData);
        _sut.GetOrderWithItems(orderData.Id).OrderItems.Should().HaveCount(4);
    }

    [Fact]
    public void GetOrdersData_OrderHasDefaultState_ShouldReturnCorrectState()
    {
        // Arrange
        var expectedState = Models.Enums.KitchenOrderState.Queued;
        var order = CreateOrderDataWithItems();
        // The random state from the helper is replaced with Queued before Add, so the test checks
        // that this exact value round-trips.
        order.UpdateState(expectedState);
        _sut.Add(order);
        // Act
        var result = _sut.GetOrderWithItems(order.Id);
        // Assert
        result.State.Should().Be(expectedState);
    }

    [Fact]
    public void GetOrdersData_OrderHasDefaultStatus_ShouldReturnCorrectStatus()
    {
        // Arrange
        var expectedStatus = Data.Orders.OrderStatus.New;
        var order = CreateOrderDataWithItems();
        // The random status is replaced with New before Add so that a known value is read back.
        order.UpdateOrderStatus(expectedStatus);
        _sut.Add(order);
        // Act
        var result = _sut.GetOrderWithItems(order.Id);
        // Assert
        result.OrderStatus.Should().Be(expectedStatus);
    }

    [Fact]
    public async Task ConcurrentAccess_ShouldNotThrowExceptions()
    {
        // Arrange
        var concurrentTasks = Enumerable.Range(0, 150);
        // Select is lazy, so no task starts until Task.WhenAll enumerates the sequence. That
        // happens once, inside the awaited lambda, and it starts 150 tasks that share one
        // repository.
        var tasks = concurrentTasks.Select(id => Task.Run(() =>
        {
            var ordersData = CreateOrderDataWithItems();
            _sut.Add(ordersData);
            var orderData = _sut.GetOrderWithItems(ordersData.Id);

            // A failed assertion inside a task faults that task, and WhenAll rethrows it, which
            // makes NotThrowAsync fail.
            orderData.Should().NotBeNull();
        }));

        // Act & Assert
        await FluentActions.Awaiting(() => Task.WhenAll(tasks)).Should().NotThrowAsync();
    }

    [Fact]
    public void GetOrderData_NoOrderItems_ReturnsCorrectOrderData()
    {
        // Arrange
        var orderData = CreateOrderDataWithNoItems();
        _sut.Add(orderData);
        // Act
        var result = _sut.GetOrderWithItems(orderData.Id);
        // Assert
        result.Should().BeEquivalentTo(orderData, options => options
            .Using<DateTime>(ctx => ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000))).WhenTypeIs<DateTime>());
    }

    /// <summary>
    /// Builds an order with random number, status, state and flag, holding exactly three items that
    /// point at its id and are neither deleted nor separate.
    /// </summary>
    private static Models.Entities.Order CreateOrderDataWithItems()
    {
        var order = Models.Entities.Order.Create(
            Guid.NewGuid(),
            TestHelper.Fixture.Create<int>(),
            TestHelper.Fixture.Create<Data.Orders.OrderStatus>(),
            TestHelper.Fixture.Create<Models.Enums.KitchenOrderState>(),
            TestHelper.Fixture.Create<bool>());

        // This lazy sequence is enumerated only once, by the foreach below, so each item is
        // created once before it is added.
        var orderItems = Enumerable.Range(0, 3).Select(_ => Models.Entities.OrderItem.Create(
            Guid.NewGuid(),
            order.Id,
            Guid.NewGuid(),
            TestHelper.Fixture.Create<decimal>(),
            TestHelper.Fixture.Create<string>(),
            TestHelper.Fixture.Create<Data.Kitchen.KitchenOrderItemProcessingStatus>(),
            isDeleted: false,
            isSeparate: false
        ));

        foreach (var orderItem in orderItems)
            order.AddItem(orderItem);

        return order;
    }

    /// <summary>
    /// Returns count independent orders, each with three items, from the helper above.
    /// </summary>
    private static List<Models.Entities.Order> CreateMultipleOrdersData(int count)
    {
        var orders = new List<Models.Entities.Order>();

        for (var i = 0; i < count; i++)
            orders.Add(CreateOrderDataWithItems());

        return orders;
    }

    /// <summary>
    /// Same random order fields as the helper above but with no items added.
    /// </summary>
    private static Models.Entities.Order CreateOrderDataWithNoItems() => Models.Entities.Order.Create(
        Guid.NewGuid(),
        TestHelper.Fixture.Create<int>(),
        TestHelper.Fixture.Create<Data.Orders.OrderStatus>(),
        TestHelper.Fixture.Create<Models.Enums.KitchenOrderState>(),
        TestHelper.Fixture.Create<bool>());
}
