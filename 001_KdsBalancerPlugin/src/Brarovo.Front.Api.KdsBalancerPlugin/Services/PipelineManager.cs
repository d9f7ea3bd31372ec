/*
 * Processes kitchen order events one at a time per order while different orders run in parallel.
 * Enqueue counts each event and adds it to a blocking collection. One long-running consumer,
 * started in the constructor, chains every event onto the previous task of the same order. Each
 * event passes the filter, bump routing, data extraction, balancing, terminal routing, history,
 * external data and printing stages, stopping at the first stage that sets AbortProcessing. The
 * result or exception goes to the event's completion source. A per-order counter answers whether
 * an order has pending events, and the order's entries are removed when its last pending event
 * finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Constants;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Очередь событий по кухонным заказам: события одного заказа обрабатываются по одному в порядке поступления,
/// события разных заказов - параллельно; каждое событие проходит все этапы работы плагина.
/// </summary>
internal sealed class PipelineManager : IEventQueueManager<(EventContext, BumpContext)>, IDisposable
{
    private readonly IPluginLogger _logger;
    private readonly ITerminalRouter _terminalRouter;
    private readonly IHistoryManager _historyManager;
    private readonly IExternalDataAdapter _externalDataAdapter;
    private readonly IOrderDataExtractor _orderDataExtractor;
    private readonly IOrderFilter _orderFilter;
    private readonly IMetricProvider _metricProvider;
    private readonly IBalancer _balancer;
    private readonly IPrintService _printService;

    /// <summary>
    /// Unbounded. After Dispose marks it complete, the consumer loop ends once the events already
    /// queued have been taken.
    /// </summary>
    private readonly BlockingCollection<(EventContext, BumpContext)> _events = new();

    /// <summary>
    /// Число необработанных событий по кухонному заказу; заказ без событий удаляется.
    /// </summary>
    private readonly Dictionary<Guid, int> _queueLengthByKitchenOrderId = new();

    /// <summary>
    /// Обработка последнего события кухонного заказа, за которой встаёт следующее событие этого заказа.
    /// </summary>
    private readonly Dictionary<Guid, Task> _lastEventByKitchenOrderId = new();

    public PipelineManager(
        IPluginLogger logger,
        ITerminalRouter terminalRouter,
        IHistoryManager historyManager,
        IExternalDataAdapter externalDataAdapter,
        IOrderDataExtractor orderDataExtractor,
        IOrderFilter orderFilter,
        IMetricProvider metricProvider,
        IBalancer balancer,
        IPrintService printService,
        TimeProvider timeProvider)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(terminalRouter, nameof(terminalRouter));
        CheckThat.IsNotNull(historyManager, nameof(historyManager));
        CheckThat.IsNotNull(externalDataAdapter, nameof(externalDataAdapter));
        CheckThat.IsNotNull(orderDataExtractor, nameof(orderDataExtractor));
        CheckThat.IsNotNull(orderFilter, nameof(orderFilter));
        CheckThat.IsNotNull(metricProvider, nameof(metricProvider));
        CheckThat.IsNotNull(balancer, nameof(balancer));
        CheckThat.IsNotNull(printService, nameof(printService));

        _logger = logger;
        _terminalRouter = terminalRouter;
        _historyManager = historyManager;
        _externalDataAdapter = externalDataAdapter;
        _orderDataExtractor = orderDataExtractor;
        _orderFilter = orderFilter;
        _metricProvider = metricProvider;
        _balancer = balancer;
        _printService = printService;

        // LongRunning gives the consumer its own thread, since it blocks on the collection for the
        // manager's whole lifetime.
        Task.Factory.StartNew(ProcessEvents, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }

    public void Enqueue((EventContext, BumpContext) item)
    {
        // Counting before adding means IsQueueEmpty already reports false while the event is still
        // waiting in _events.
        lock (_queueLengthByKitchenOrderId)
        {
            var kitchenOrderId = item.Item1.KitchenOrder.Id;
            _queueLengthByKitchenOrderId.TryGetValue(kitchenOrderId, out var length);
            _queueLengthByKitchenOrderId[kitchenOrderId] = length + 1;
        }

        _metricProvider.GetManagedCounter(BusinessMetricName.PipelineEventsInQueue)?.Increment();
        _events.Add(item);
    }

    public bool IsQueueEmpty(Guid kitchenOrderId)
    {
        lock (_queueLengthByKitchenOrderId)
        {
            // A missing entry and a zero count both count as empty.
            return !_queueLengthByKitchenOrderId.TryGetValue(kitchenOrderId, out var length) || length == 0;
        }
    }

    public bool IsQueueRemoved(Guid kitchenOrderId)
    {
        lock (_queueLengthByKitchenOrderId)
        {
            // True once the last pending event has finished and the entry was removed, and also
            // for orders never enqueued.
            return !_queueLengthByKitchenOrderId.ContainsKey(kitchenOrderId);
        }
    }

    /// <summary>
    /// Events already queued are still processed. Enqueue after this makes BlockingCollection.Add
    /// throw.
    /// </summary>
    public void Dispose() => _events.CompleteAdding();

    private void ProcessEvents()
    {
        foreach (var (eventContext, bumpContext) in _events.GetConsumingEnumerable())
        {
            var kitchenOrderId = eventContext.KitchenOrder.Id;
            lock (_queueLengthByKitchenOrderId)
            {
                // Enqueue counted this event before adding it, so the previous event's completion
                // cannot see a zero count and remove the chain while this one is pending. Doing
                // the lookup and replacement under the lock keeps them atomic with that removal.
                var previousEvent = _lastEventByKitchenOrderId.GetValueOrDefault(kitchenOrderId, Task.CompletedTask);
                // ContinueWith runs however the previous task ended. ProcessEvent catches its own
                // exceptions, so a failing event does not stop the order's chain.
                _lastEventByKitchenOrderId[kitchenOrderId] = previousEvent.ContinueWith(_ =>
                {
                    ProcessEvent(eventContext, bumpContext);

                    lock (_queueLengthByKitchenOrderId)
                    {
                        // Example: with two events pending for an order, the first completion
                        // leaves 1 and the second removes both entries.
                        var length = _queueLengthByKitchenOrderId[kitchenOrderId] - 1;
                        if (length == 0)
                        {
                            _queueLengthByKitchenOrderId.Remove(kitchenOrderId);
                            _lastEventByKitchenOrderId.Remove(kitchenOrderId);
                        }
                        else
                        {
                            _queueLengthByKitchenOrderId[kitchenOrderId] = length;
                        }
                    }

                    // Matches the increment in Enqueue. The null-conditional skips the gauge when
                    // no counter is returned.
                    _metricProvider.GetManagedCounter(BusinessMetricName.PipelineEventsInQueue)?.Decrement();
                }, CancellationToken.None, TaskContinuationOptions.LongRunning, TaskScheduler.Default);
            }
        }
    }

    private void ProcessEvent(EventContext eventContext, BumpContext bumpContext)
    {
        // The completion source receives the RunStages result or the exception. The TrySet calls
        // do not throw if it was already completed.
        var eventCompleted = eventContext.EventCompleted;
        var logPrefix = GetLogPrefix(eventContext);
        try
        {
            eventCompleted.TrySetResult(RunStages(eventContext, bumpContext));
        }
        catch (Exception exception)
        {
            _logger.Error(exception, $"{logPrefix} PipelineManager: exception while processing the event: {exception.Message}");
            eventContext.SetException(exception);
            eventCompleted.TrySetException(exception);
        }
    }

    /// <summary>
    /// Проводит событие через этапы обработки; возвращает false, если обработка прервана.
    /// </summary>
    private bool RunStages(EventContext eventContext, BumpContext bumpContext)
    {
        // Filled in by the stages below. Every stage returns possibly new context instances, and
        // later stages always use the latest ones.
        OrderContext orderContext;
        QueueContext queueContext;
        TerminalRoutingContext routingContext;

        (eventContext, bumpContext) = _orderFilter.FilterOrder(eventContext, bumpContext);
        // Every stage is followed by this check on the returned event context; an abort ends the
        // pipeline with false.
        if (eventContext.AbortProcessing)
        {
            return false;
        }

        // Bump routing runs only for events that carry a bump request.
        if (bumpContext != null)
        {
            (eventContext, bumpContext) = _terminalRouter.ProcessBumpRequest(eventContext, bumpContext);
            if (eventContext.AbortProcessing)
            {
                return false;
            }
        }

        (eventContext, bumpContext, orderContext) = _orderDataExtractor.ExtractOrderData(eventContext, bumpContext);
        if (eventContext.AbortProcessing)
        {
            return false;
        }

        (eventContext, bumpContext, orderContext, queueContext) = _balancer.Balance(eventContext, bumpContext, orderContext);
        if (eventContext.AbortProcessing)
        {
            return false;
        }

        (eventContext, bumpContext, orderContext, queueContext, routingContext) =
            _terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
        if (eventContext.AbortProcessing)
        {
            return false;
        }

        // Balance load is released only on the final processing of a Closed order, not a Deleted
        // one. This runs after routing, so routing still sees the queues, and the computed
        // QueueContext still reaches history, external data and printing.
        if (eventContext.IsFinalOrderProcessing && orderContext.OrderStatus == OrderStatus.Closed)
        {
            _balancer.ClearClosedOrderBalanceData(orderContext.KitchenOrderId, eventContext.CorrelationId);
        }

        (eventContext, bumpContext, orderContext, queueContext, routingContext) =
            _historyManager.RecordChanges(eventContext, bumpContext, orderContext, queueContext, routingContext);
        if (eventContext.AbortProcessing)
        {
            return false;
        }

        (eventContext, bumpContext, orderContext, queueContext, routingContext) =
            _externalDataAdapter.SaveExternalData(eventContext, bumpContext, orderContext, queueContext, routingContext);
        if (eventContext.AbortProcessing)
        {
            return false;
        }

        (_, _, _, _, eventContext) =
            _printService.PrintOrder(eventContext, bumpContext, orderContext, queueContext, routingContext);

        // Only the event context returned by printing matters here; its AbortProcessing decides
        // the final result.
        return !eventContext.AbortProcessing;
    }

    /// <summary>
    /// Prefix format: correlation id, component name and kitchen order id, each in brackets.
    /// </summary>
    private static string GetLogPrefix(EventContext eventContext)
        => $"[{eventContext.CorrelationId}][{nameof(PipelineManager)}][{eventContext.KitchenOrder.Id}]";
}
