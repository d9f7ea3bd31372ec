/*
 * Exercises the pipeline's per-order queues. Events for distinct orders, and repeated events for a
 * single order, must leave their queues empty or removed once processed. A throwing balancing
 * stage must fault the event's completion task and log an error. Each test first builds its
 * contexts and service setups, then enqueues the events, then waits a fixed time before asserting.
 */
using FluentAssertions.Execution;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.PipelineManagerTestCollection;

public sealed class PipelineManagerTests : PipelineManagerTestBase
{
    [Fact]
    public async Task EnqueueSeveralEvents_ProcessEvents_EnsureQueuesAreEmpty()
    {
        // Arrange
        const int OrderCount = 3;
        var eventType = TestHelper.Fixture.Create<EntityEventType>();
        const int Delay = 400;

        var events = new List<(EventContext, BumpContext?)>(OrderCount);
        for (var i = 0; i < OrderCount; i++)
        {
            var kitchenOrderMock = ModelsHelper.CreateKitchenOrder();

            var eventContext = CreateEventContext(kitchenOrderMock);
            SetupServices(eventContext, Delay);
            
            events.Add((eventContext, null));
        }

        // Act
        foreach (var (eventContext, _) in events)
        {
            _sut.Enqueue((eventContext, null));
        }

        // Waits 800 ms, twice the Delay passed to SetupServices, before inspecting the queues.
        await Task.Delay(TimeSpan.FromMilliseconds(Delay * 2));

        // Assert
        using var _ = new AssertionScope();

        foreach ((var eventContext, var _) in events)
        {
            // The queue is queried by each order's id, so every distinct order is checked on its
            // own.
            _sut.IsQueueEmpty(eventContext.KitchenOrder.Id)
                .Should().BeTrue();
        }
    }

    [Fact]
    public async Task EnqueueSameOrderEvents_ProcessEvents_EnsureQueueIsEmpty()
    {
        // Arrange
        var kitchenOrderMock = ModelsHelper.CreateKitchenOrder();
        var orderId = kitchenOrderMock.Id;
        const int OrderCount = 3;
        var eventType = TestHelper.Fixture.Create<EntityEventType>();
        const int Delay = 20;
        
        var events = new List<(EventContext, BumpContext?)>(OrderCount);
        for (var i = 0; i < OrderCount; i++)
        {
            // All three contexts share one kitchen order, so every event targets the same order
            // id.
            var eventContext = CreateEventContext(kitchenOrderMock);
            SetupServices(eventContext, Delay);
            
            events.Add((eventContext, null));
        }

        // Act
        foreach (var (eventContext, _) in events)
        {
            _sut.Enqueue((eventContext, null));
        }

        // With Delay 20 and three events the wait is 20 * (3 + 2) + 1000 = 1100 ms, and it grows
        // with the number of events for the order.
        await Task.Delay(TimeSpan.FromMilliseconds(Delay * (OrderCount + 2) + 1000));

        // Assert
        _sut.IsQueueEmpty(orderId)
            .Should().BeTrue();
    }
    
    /// <summary>
    /// Uses the same single-order setup and wait as the previous test, but asserts IsQueueRemoved
    /// instead of IsQueueEmpty.
    /// </summary>
    [Fact]
    public async Task EnqueueSameOrderSeveralEvents_ProcessEvents_EnsureQueueIsRemoved()
    {
        // Arrange
        var kitchenOrderMock = ModelsHelper.CreateKitchenOrder();
        var orderId = kitchenOrderMock.Id;
        const int OrderCount = 3;
        var eventType = TestHelper.Fixture.Create<EntityEventType>();
        const int Delay = 20;
        
        var events = new List<(EventContext, BumpContext?)>(OrderCount);
        for (var i = 0; i < OrderCount; i++)
        {
            var eventContext = CreateEventContext(kitchenOrderMock);
            SetupServices(eventContext, Delay);
            
            events.Add((eventContext, null));
        }

        // Act
        foreach ((var eventContext, var _) in events)
        {
            _sut.Enqueue((eventContext, null));
        }

        await Task.Delay(TimeSpan.FromMilliseconds(Delay * (OrderCount + 2) + 1000));

        // Assert
        _sut.IsQueueRemoved(orderId)
            .Should().BeTrue();
    }

    [Fact]
    public async Task StageThrows_LogsAndFaultsEventCompleted()
    {
        var eventContext = CreateEventContext(ModelsHelper.CreateKitchenOrder());
        SetupServices(eventContext);
        var exception = new Exception("stage failed");
        // Moq lets this later setup take precedence over any Balance setup made by SetupServices,
        // so every Balance call throws this exact instance.
        _balancerMock.Setup(b => b.Balance(It.IsAny<EventContext>(), It.IsAny<BumpContext>(), It.IsAny<OrderContext>()))
            .Throws(exception);

        _sut.Enqueue((eventContext, null));

        // Awaiting the Task rethrows its fault. xUnit's ThrowsAsync matches the exact type
        // Exception, so if the task never completes, the TimeoutException from WaitAsync after 2 s
        // fails the test.
        await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromSeconds(2)));
        // The error must be logged exactly once, with the same exception instance and a message
        // containing the PipelineManager: prefix.
        _loggerMock.Verify(l => l.Error(exception, It.Is<string>(s => s.Contains("PipelineManager:"))), Times.Once);
    }
}
