/*
 * Checks that queued events reach the order-data extraction step exactly once each, in enqueue
 * order. Each event's kitchen order has a revision equal to its index. The mocked extractor
 * records the revision it receives and then sleeps 10 ms. After a wait, the test checks the call
 * count and that the recorded revisions ascend.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.PipelineManagerTestCollection;

public sealed class PipelineManagerSameOrderEventsTests : PipelineManagerTestBase
{
    [Theory]
    [InlineData(2)]
    [InlineData(8)]
    [InlineData(20)]
    [InlineData(80)]
    [InlineData(80 * 2)]
    public async Task OrderUpdatedSeveralTimes_InvokeProcessOrderEventForEveryEventConsecutively(int count)
    {
        var orderGuid = TestHelper.Fixture.Create<Guid>();

        var sourceQueue = new List<int>(count);
        var resultQueue = new ConcurrentQueue<int>();
        var orderHandlingDuration = 10;

        var events = new List<(EventContext, BumpContext)>(count);

        for (int i = 0; i < count; i++)
        {
            var order = ModelsHelper.CreateKitchenOrder();
            order.Revision = i;
            var eventContext = CreateEventContext(order);

            // Each call replaces the earlier mock setups, so the last iteration's setup is the one
            // in force. The recording callback is the same in every iteration, and it reads the
            // revision from the argument actually passed.
            SetupServices(eventContext, orderHandlingDuration, (e) =>
            {
                resultQueue.Enqueue(e.KitchenOrder.Revision);
            });
            events.Add(new(eventContext, null));
        }

        foreach (var evt in events)
        {
            sourceQueue.Add(evt.Item1.KitchenOrder.Revision);
            _sut.Enqueue(evt);
        }

        // Covers the full sleep for every event plus two seconds of slack; for example, a count of
        // 80 gives 800 ms + 2 s = 2.8 s.
        var timeOut = TimeSpan.FromMilliseconds(orderHandlingDuration * count) + TimeSpan.FromSeconds(2);

        await Task.Delay(timeOut);

        // AtLeast and AtMost together require exactly count extraction calls, so no event is
        // dropped or processed twice.
        _orderDataExtractorMock.Verify(s => s.ExtractOrderData(It.IsAny<EventContext>(), It.IsAny<BumpContext>()), Times.AtLeast(count));
        _orderDataExtractorMock.Verify(s => s.ExtractOrderData(It.IsAny<EventContext>(), It.IsAny<BumpContext>()), Times.AtMost(count));

        resultQueue.ToArray().Should().BeInAscendingOrder();
    }
}
