/*
 * Drives one ByDishBalancer instance through three Balance calls, with one queue group of two HOT
 * queues. It checks that items spread over the least loaded queues and that a completed item frees
 * its queue for the next order. The balancer keeps its load between calls, so the order of the
 * three calls matters.
 */
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests;

public sealed class ByDishBalancerTests
{
    [Fact]
    public void Balance_SpreadsItemsOverLeastLoadedQueues_AndReleasesFinishedItems()
    {
        var configurationManager = new Mock<IConfigurationManager>();
        configurationManager.Setup(m => m.GetConfiguration()).Returns(PluginConfigurationHelper.Create(
            queueGroups: [new QueueGroup { Code = 1, Queues = [Queue("q1", 10), Queue("q2", 20)] }],
            queueTypes: [new QueueType { Id = "HOT", Code = 1, UseAllCookingPlaces = true }]));
        var sut = new ByDishBalancer(Mock.Of<IPluginLogger>(), configurationManager.Object,
            Mock.Of<IBalanceResultRepository>());
        var orderA = Guid.NewGuid();
        var first = Item(Guid.NewGuid(), KitchenOrderItemProcessingStatus.Idle);
        var secondId = Guid.NewGuid();

        // Order A has two idle items, and each goes to the least loaded queue, so they land on
        // queues 10 and 20 in either order.
        var queues = Balance(sut, orderA, first, Item(secondId, KitchenOrderItemProcessingStatus.Idle));
        // The same order comes again with the second item complete, which the test expects to
        // release that item's queue.
        Balance(sut, orderA, first, Item(secondId, KitchenOrderItemProcessingStatus.Complete));
        // A new order's single idle item is expected on queue 20. The test relies on the second
        // item having taken queue 20 while the first still holds queue 10.
        var queuesOfOrderB = Balance(sut, Guid.NewGuid(), Item(Guid.NewGuid(), KitchenOrderItemProcessingStatus.Idle));

        queues.Should().BeEquivalentTo([10, 20], "each item goes to the least loaded queue");
        queuesOfOrderB.Should().Equal([20], "the finished item released its queue");
    }

    private static Queue Queue(string id, int code) => new() { Id = id, Code = code, TypeId = "HOT", IsActive = true };

    private static KitchenOrderItem Item(Guid id, KitchenOrderItemProcessingStatus status) =>
        new(id, null, "dish", Guid.NewGuid(), status, Guid.NewGuid(), 1, false, false, false, false);

    private static int[] Balance(ByDishBalancer sut, Guid kitchenOrderId, params KitchenOrderItem[] items)
    {
        var orderContext = new OrderContext(Guid.NewGuid(), kitchenOrderId, 1, OrderStatus.New, KitchenOrderState.Queued,
            string.Empty, false, false, [], null, KitchenOrderProcessingStatus.Idle, items, []);
        // Item4 of the returned tuple is the queue context; the assertions compare the queue code
        // of each of its entries.
        var queueContext = sut.Balance(new EventContext(Guid.NewGuid(), new KitchenOrderMock()), null, orderContext).Item4;
        return queueContext.QueuesByQueueTypes.Select(q => q.QueueData.Queue.Code).ToArray();
    }
}
