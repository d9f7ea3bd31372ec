/*
 * Supplies shared setup for pipeline manager tests: a PipelineManager built over loose mocks of
 * every stage it depends on, plus a helper that stubs all stages at once. Each stub returns a
 * tuple that carries the given event context, with the other contexts left at default. The
 * order-data extraction stub can also run a test callback and block for a set time to simulate
 * slow handling. Tests call SetupServices before enqueueing events.
 */
using System;
using System.Threading;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.PipelineManagerTestCollection;

public abstract class PipelineManagerTestBase
{
    protected readonly Mock<IPluginLogger> _loggerMock;
    protected readonly Mock<ITerminalRouter> _terminalRouterMock;
    protected readonly Mock<IHistoryManager> _historyManagerMock;
    protected readonly Mock<IExternalDataAdapter> _externalDataAdapterMock;
    protected readonly Mock<IOrderDataExtractor> _orderDataExtractorMock;
    protected readonly Mock<IOrderFilter> _orderFilterMock;
    protected readonly Mock<IBalancer> _balancerMock;
    protected readonly Mock<IPrintService> _printServiceMock;
    protected readonly Mock<IMetricProvider> _metricProviderMock;
    protected readonly IEventQueueManager<(EventContext, BumpContext)> _sut;
    protected readonly TimeProvider _timeProvider;

    /// <summary>
    /// xUnit creates a new test class instance for each test, so every test gets fresh mocks and a
    /// fresh system under test.
    /// </summary>
    protected PipelineManagerTestBase()
    {
        _loggerMock = new();
        _terminalRouterMock = new();
        _historyManagerMock = new();
        _externalDataAdapterMock = new();
        _orderFilterMock = new();
        _orderDataExtractorMock = new();
        _balancerMock = new();
        _printServiceMock = new();
        _metricProviderMock = new();
        // The real system clock is used, so any timing inside the pipeline runs on wall-clock
        // time.
        _timeProvider = TimeProvider.System;
        _sut = new PipelineManager(_loggerMock.Object,
            _terminalRouterMock.Object, _historyManagerMock.Object,
            _externalDataAdapterMock.Object,
            _orderDataExtractorMock.Object,
            _orderFilterMock.Object,
            _metricProviderMock.Object,
            _balancerMock.Object,
            _printServiceMock.Object,
            _timeProvider);
    }

    /// <summary>
    /// Wraps the order in a context with a new random id and null as the third argument.
    /// </summary>
    protected EventContext CreateEventContext(IKitchenOrder kitchenOrder)
    {
        return new EventContext(Guid.NewGuid(), kitchenOrder, null);
    }

    /// <summary>
    /// A later call overrides earlier setups for the same stage, so the most recent eventContext
    /// and action apply to all later pipeline calls. A millisecondsAwaiting of zero skips the
    /// delay, and a null action is skipped by the null-conditional invoke.
    /// </summary>
    protected void SetupServices(EventContext eventContext, int millisecondsAwaiting = 0, Action<EventContext> action = default)
    {
        _terminalRouterMock.Setup(r => r.Route(It.IsAny<EventContext>(), It.IsAny<BumpContext>(), It.IsAny<OrderContext>(), It.IsAny<QueueContext>()))
            .Returns((eventContext, default(BumpContext), default(OrderContext), default(QueueContext), default(TerminalRoutingContext)));

        _historyManagerMock.Setup(r => r.RecordChanges(It.IsAny<EventContext>(), It.IsAny<BumpContext>(), It.IsAny<OrderContext>(), It.IsAny<QueueContext>(), It.IsAny<TerminalRoutingContext>()))
            .Returns((eventContext, default(BumpContext), default(OrderContext), default(QueueContext), default(TerminalRoutingContext)));

        _externalDataAdapterMock.Setup(r => r.SaveExternalData(It.IsAny<EventContext>(), It.IsAny<BumpContext>(), It.IsAny<OrderContext>(), It.IsAny<QueueContext>(), It.IsAny<TerminalRoutingContext>()))
            .Returns((eventContext, default(BumpContext), default(OrderContext), default(QueueContext), default(TerminalRoutingContext)));

        _orderFilterMock.Setup(r => r.FilterOrder(It.IsAny<EventContext>(), It.IsAny<BumpContext>()))
            .Returns((eventContext, default(BumpContext)));

        _orderDataExtractorMock.Setup(r => r.ExtractOrderData(It.IsAny<EventContext>(), It.IsAny<BumpContext>()))
            .Returns((eventContext, default(BumpContext), default(OrderContext)))
            .Callback((EventContext e, BumpContext b) =>
            {
                action?.Invoke(e);
                if (millisecondsAwaiting > 0)
                {
                    // Thread.Sleep blocks the thread running the stage, so the extraction call
                    // does not return until the delay has elapsed.
                    Thread.Sleep(TimeSpan.FromMilliseconds(millisecondsAwaiting));
                }
            });

        // PrintOrder returns its contexts in a different order from the other stages, with the
        // event context last.
        _printServiceMock.Setup(r => r.PrintOrder(It.IsAny<EventContext>(), It.IsAny<BumpContext>(), It.IsAny<OrderContext>(), It.IsAny<QueueContext>(), It.IsAny<TerminalRoutingContext>()))
            .Returns((default(OrderContext), default(QueueContext), default(TerminalRoutingContext), default(BumpContext), eventContext));

        _balancerMock.Setup(b => b.Balance(It.IsAny<EventContext>(), It.IsAny<BumpContext>(), It.IsAny<OrderContext>()))
            .Returns((eventContext, default(BumpContext), default(OrderContext), default(QueueContext)));

        // Any counter name yields a new mock counter object instead of null.
        _metricProviderMock.Setup(r => r.GetManagedCounter(It.IsAny<string>()))
            .Returns(Mock.Of<IManagedCounterMetric>());
    }
}
