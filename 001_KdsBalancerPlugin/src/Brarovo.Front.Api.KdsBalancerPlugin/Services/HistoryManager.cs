/*
 * Records kitchen order state and item status changes as history rows, and answers queries about
 * them. RecordChanges seeds an order's history the first time it sees the order. After that, it
 * writes one order row, plus one row per changed item, for each bump that carries a new state or
 * item updates. All rows are stamped with local time from TimeProvider. A concurrent dictionary
 * caches each order's latest update time: RecordChanges and database lookups fill it, final
 * processing removes an entry, and ClearCache empties it. GetTerminalHistory joins a terminal's
 * recent order records with stored order and item data to build DTOs.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

internal sealed class HistoryManager : IHistoryManager, IHasCache
{
    public HistoryManager(IPluginLogger logger, IHistoryRepository historyRepository,
                          IOrderRepository orderRepository, TimeProvider timeProvider)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(historyRepository, nameof(historyRepository));
        CheckThat.IsNotNull(orderRepository, nameof(orderRepository));
        CheckThat.IsNotNull(timeProvider, nameof(timeProvider));

        _logger = logger;
        _historyRepository = historyRepository;
        _orderRepository = orderRepository;
        _timeProvider = timeProvider;
        _orderLastTimeUpdate = new ConcurrentDictionary<Guid, DateTime>();
    }


    /// <summary>
    /// After clearing, GetOrderLastStatusUpdateDate reloads times from the repository.
    /// RecordChanges still checks the repository before seeding, so orders that already have rows
    /// are not seeded twice.
    /// </summary>
    public void ClearCache() => _orderLastTimeUpdate.Clear();


    /// <summary>
    /// Returns its five arguments unchanged. Its effects are the repository writes and the cache
    /// updates.
    /// </summary>
    public (EventContext, BumpContext, OrderContext, QueueContext, TerminalRoutingContext) RecordChanges(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext, QueueContext queueContext,
        TerminalRoutingContext routingContext)
    {
        // Seeds only when the order is neither cached nor has any order history rows. The cache
        // check comes first, which skips the repository query for known orders, and the repository
        // check prevents a second seed after the cache is cleared.
        if (!_orderLastTimeUpdate.ContainsKey(eventContext.KitchenOrder.Id)
         && _historyRepository.GetOrderHistory(eventContext.KitchenOrder.Id).Length == 0)
        {
            InitOrderHistory(orderContext);
            CacheOrderLastTimeUpdate(eventContext.KitchenOrder.Id);
        }

        // Runs after seeding, so an entry cached just above is also dropped. Later reads for this
        // order then rebuild the time from the database rows.
        if (eventContext.IsFinalOrderProcessing)
        {
            _orderLastTimeUpdate.TryRemove(eventContext.KitchenOrder.Id, out DateTime _);
        }

        if (bumpContext == null) // Initialization state of order.
        {
            return (eventContext, bumpContext, orderContext, queueContext, routingContext);
        }

        // A bump with no new state and no item updates writes nothing and leaves the cached time
        // as it was.
        if (!bumpContext.NewOrderState.HasValue && bumpContext.ItemUpdates.IsNullOrEmpty())
        {
            return (eventContext, bumpContext, orderContext, queueContext, routingContext);
        }

        // On final processing the entry removed above is not re-added, so the next lookup takes
        // the maximum date from the rows written below.
        if (!eventContext.IsFinalOrderProcessing) // Final processings let's use last perfomed date.
        {
            CacheOrderLastTimeUpdate(eventContext.KitchenOrder.Id);
        }

        string logPrefix = GetLogPrefix(eventContext);
        _logger.Information($"{logPrefix} Update order's [{orderContext.OrderId}] change history.");

        // One timestamp is shared by the order row and every item row of this call, so they carry
        // identical dates.
        DateTime requestDate = _timeProvider.GetLocalNow().DateTime;
        bool hasChangedItem = !bumpContext.ItemUpdates.IsNullOrEmpty();

        // At most one order row is written per call, and a new state takes precedence over the
        // item-only case.
        if (bumpContext.NewOrderState.HasValue)
        {
            _historyRepository.Add(OrderHistory.Create(
                Guid.NewGuid(),
                orderContext.KitchenOrderId,
                bumpContext.TerminalCode,
                bumpContext.NewOrderState.Value,
                requestDate));
        }
        else if (hasChangedItem)
        {
            // Order's state is the same. Adding it bucause of GetOrderLastStatusUpdateDate.
            _historyRepository.Add(OrderHistory.Create(
                Guid.NewGuid(),
                orderContext.KitchenOrderId,
                bumpContext.TerminalCode,
                orderContext.State,
                requestDate));
        }

        if (hasChangedItem)
        {
            // One row per item update, holding its UpdatedStatus and the bumping terminal's code.
            OrderItemHistory[] changedItems = bumpContext.ItemUpdates.Select(item => OrderItemHistory.Create(
                                                                                 Guid.NewGuid(),
                                                                                 orderContext.KitchenOrderId,
                                                                                 item.ItemId,
                                                                                 bumpContext.TerminalCode,
                                                                                 item.UpdatedStatus,
                                                                                 requestDate)).ToArray();
            if (changedItems.Length > 0)
            {
                _historyRepository.AddMany(changedItems);
            }
        }

        return (eventContext, bumpContext, orderContext, queueContext, routingContext);
    }


    /// <summary>
    /// A cache hit returns at once. Otherwise the result is the later of the newest order row date
    /// and the newest item row date. For example, order rows at 10:00 and item rows at 10:05 give
    /// 10:05, which is then cached. With no rows the result is null and nothing is cached.
    /// </summary>
    public DateTime? GetOrderLastStatusUpdateDate(Guid kitchenOrderId)
    {
        if (_orderLastTimeUpdate.TryGetValue(kitchenOrderId, out DateTime cachedUpdateTime))
        {
            return cachedUpdateTime;
        }

        // Get latest update from database.
        OrderHistory[] orderEvents = _historyRepository.GetOrderHistory(kitchenOrderId);
        OrderItemHistory[] itemEvents = _historyRepository.GetOrderItemsHistory(kitchenOrderId);

        DateTime? orderLatest = orderEvents.Length > 0
            ? orderEvents.Max(h => h.Date)
            : null;

        DateTime? itemLatest = itemEvents.Length > 0
            ? itemEvents.Max(h => h.Date)
            : null;

        DateTime? latestUpdateInDb = SelectLatest(orderLatest, itemLatest);

        // If date was found - cache it for future uses.
        if (latestUpdateInDb.HasValue)
        {
            CacheOrderLastTimeUpdate(kitchenOrderId, latestUpdateInDb.Value);
        }

        return latestUpdateInDb;
    }


    /// <summary>
    /// An empty code returns an empty array with a warning. ordersCount goes to the repository
    /// unchanged. Order data for all records is loaded in one batch call, and the result keeps the
    /// repository's record order.
    /// </summary>
    public System.Collections.Generic.IList<OrderHistoryDto> GetTerminalHistory(
        string terminalCode, int ordersCount = 20)
    {
        if (string.IsNullOrEmpty(terminalCode))
        {
            _logger.Warning($"Null or empty teminal code provided for history request.");
            return Array.Empty<OrderHistoryDto>();
        }

        OrderHistory[] ordersHistoryRecords = _historyRepository.GetTerminalLastOrdersData(terminalCode, ordersCount);

        if (ordersHistoryRecords.Length == 0)
        {
            _logger.Warning($"[{terminalCode}] No orders history for terminal were found in database.");
            return Array.Empty<OrderHistoryDto>();
        }

        Order[] ordersInfo = _orderRepository.GetOrdersWithItems(
            ordersHistoryRecords.Select(orderRecord => orderRecord.OrderId));

        var result = new System.Collections.Generic.List<OrderHistoryDto>(ordersHistoryRecords.Length);
        foreach (OrderHistory orderRecord in ordersHistoryRecords)
        {
            // Each lookup is a linear scan of the loaded orders. Records whose order is missing
            // are logged and skipped rather than failing the whole request.
            Order orderInfo = ordersInfo.FirstOrDefault(order => order.Id == orderRecord.OrderId);

            if (orderInfo == null)
            {
                _logger.Warning($"[{terminalCode}] Order's [{orderRecord.OrderId}] data was not found.");
                continue;
            }

            result.Add(ConvertToOrderHistoryDto(terminalCode, orderRecord, orderInfo));
        }

        return result;
    }


    #region Helpers

    /// <summary>
    /// The state part comes from the terminal's record. Items come from every item history row of
    /// the order, from any terminal, with one DTO per row. An item with several status changes
    /// therefore appears several times, and rows without a matching order item are dropped.
    /// </summary>
    private OrderHistoryDto ConvertToOrderHistoryDto(string terminalCode, OrderHistory orderRecord, Order orderInfo)
    {
        var stateInfo = new OrderStateHistoryDto(orderRecord.Date, orderRecord.State, orderRecord.TerminalCode);

        OrderItemHistory[] orderItems = _historyRepository.GetOrderItemsHistory(orderRecord.OrderId);
        if (orderItems.Length == 0)
        {
            return new OrderHistoryDto(orderInfo.Id, orderInfo.OrderNumber, orderRecord.Date,
                stateInfo, Array.Empty<OrderItemHistoryDto>());
        }

        var dtoItems = new System.Collections.Generic.List<OrderItemHistoryDto>(orderItems.Length);

        foreach (OrderItemHistory orderItemRecord in orderItems)
        {
            OrderItemHistoryDto dtoItem = ConvertToOrderItemHistoryDto(orderItemRecord, orderInfo);
            if (dtoItem != null)
            {
                dtoItems.Add(dtoItem);
            }
        }

        return new OrderHistoryDto(orderInfo.Id, orderInfo.OrderNumber, orderRecord.Date,
            stateInfo, dtoItems);
    }


    /// <summary>
    /// Returns null, after logging an error, when the order holds no item with this id. The caller
    /// filters the null out.
    /// </summary>
    private OrderItemHistoryDto ConvertToOrderItemHistoryDto(OrderItemHistory orderItemRecord, Order orderInfo)
    {
        OrderItem itemInfo = orderInfo.OrderItems.FirstOrDefault(item => item.Id == orderItemRecord.ItemId);

        if (itemInfo == null)
        {
            _logger.Error($"Order's [{orderInfo.Id}] item [{orderItemRecord.ItemId}] has no saved info.");
            return null;
        }

        return new OrderItemHistoryDto(orderItemRecord.ItemId, itemInfo.ProductId, itemInfo.Name);
    }


    /// <summary>
    /// Seed rows have an empty terminal code. Only visible items get rows, each holding its current
    /// ProcessingStatus. Each item reads the clock on its own, so its date may differ slightly from
    /// the order row's date.
    /// </summary>
    private void InitOrderHistory(OrderContext orderContext)
    {
        _historyRepository.Add(OrderHistory.Create(Guid.NewGuid(),
                                                   orderContext.KitchenOrderId,
                                                   String.Empty,
                                                   orderContext.State,
                                                   _timeProvider.GetLocalNow().DateTime));

        OrderItemHistory[] itemHistoryRecords = orderContext.KitchenItems
                                                    .Where(item => item.IsVisible)
                                                    .Select(item => OrderItemHistory.Create(Guid.NewGuid(),
                                                                                            orderContext
                                                                                               .KitchenOrderId,
                                                                                            item.Id,
                                                                                            String.Empty,
                                                                                            item.ProcessingStatus,
                                                                                            _timeProvider
                                                                                               .GetLocalNow()
                                                                                               .DateTime))
                                                    .ToArray();

        if (itemHistoryRecords.Length > 0)
        {
            _historyRepository.AddMany(itemHistoryRecords);
        }
    }


    private void CacheOrderLastTimeUpdate(Guid kitchenOrderId)
        => CacheOrderLastTimeUpdate(kitchenOrderId, _timeProvider.GetLocalNow().DateTime);


    /// <summary>
    /// Keeps the later of the cached and the new time. For example, cached 10:05 and new 10:03
    /// leaves 10:05, so an older database date never overwrites a newer bump time.
    /// </summary>
    private void CacheOrderLastTimeUpdate(Guid kitchenOrderId, DateTime dateTime)
    {
        _orderLastTimeUpdate.AddOrUpdate(kitchenOrderId,
                                         _ => dateTime,
                                         (_, previous) => previous > dateTime ? previous : dateTime);
    }


    /// <summary>
    /// Gives the log format [correlation id][HistoryManager][kitchen order id].
    /// </summary>
    private static string GetLogPrefix(EventContext eventContext)
        => $"[{eventContext.CorrelationId}][{nameof(HistoryManager)}][{eventContext.KitchenOrder.Id}]";


    /// <summary>
    /// Returns null only when both are null and the single value when one is missing. Otherwise it
    /// returns the later one, and equal values return second.
    /// </summary>
    private static DateTime? SelectLatest(DateTime? first, DateTime? second)
    {
        if (!first.HasValue && !second.HasValue)
        {
            return null;
        }

        if (!first.HasValue)
        {
            return second;
        }

        if (!second.HasValue)
        {
            return first;
        }

        return first.Value > second.Value ? first : second;
    }

    #endregion

    private readonly IPluginLogger _logger;
    private readonly IHistoryRepository _historyRepository;
    private readonly IOrderRepository _orderRepository;
    private readonly TimeProvider _timeProvider;
    /// <summary>
    /// Maps a kitchen order id to the latest known update time. It is concurrent because it is read
    /// and written from several entry points without locking.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTime> _orderLastTimeUpdate;
}
