/*
 * Checks that events for many distinct kitchen orders, enqueued back to back, make the pipeline
 * extract order data once per event, for counts from 2 to 128. Every event gets its own order,
 * context and service setup before any of them is enqueued. The test then waits a fixed time and
 * counts ExtractOrderData calls.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.PipelineManagerTestCollection;

public sealed class PipelineManagerDifferentOrdersTests : PipelineManagerTestBase
{
    [Theory]
    [InlineData(2)]
    [InlineData(4)]
    [InlineData(8)]
    [InlineData(16)]
    [InlineData(64)]
    [InlineData(128)]
    public async Task
        SeveralOrdersUpdatedInSameTime_InvokeProcessOrderEventForEveryEvent(int count)
    {
        // Arrange
        var delay = 400;
        var events = new List<(EventContext, BumpContext?)>(count);
        for (var i = 0; i < count; i++)
        {
            var kitchenOrderMock = ModelsHelper.CreateKitchenOrder();

            var eventContext = CreateEventContext(kitchenOrderMock);
            SetupServices(eventContext, delay);
            
            events.Add((eventContext, null));
        }

        // Act
        foreach ((var eventContext, var _) in events)
        {
            _sut.Enqueue((eventContext, null));
        }

        // The wait is fixed at 800 ms, twice the delay given to SetupServices, and there is no
        // completion signal, so every event must finish within it.
        await Task.Delay(TimeSpan.FromMilliseconds(delay * 2));

        // Assert
        _orderDataExtractorMock.Verify(s => s.ExtractOrderData(It.IsAny<EventContext>(), It.IsAny<BumpContext?>()),
            Times.AtLeast(count));
        // Together with the AtLeast check, this pins the call count to exactly count: no event is
        // dropped and none is processed twice.
        _orderDataExtractorMock.Verify(s => s.ExtractOrderData(It.IsAny<EventContext>(), It.IsAny<BumpContext?>()),
            Times.AtMost(count));
    }
}
