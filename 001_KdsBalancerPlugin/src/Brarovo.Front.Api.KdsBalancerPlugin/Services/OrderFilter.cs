/*
 * FilterOrder reloads the kitchen order by the event's id, then loads its base order through
 * IPluginContextService, and stores both on the event context. It calls EventContext.Abort when
 * either order is missing or HasChanges finds nothing new. HasChanges weighs the bump context, the
 * saved data from IOrderDataExtractor and the highest revision seen per kitchen order, which is
 * kept across events until ClearCache. Both contexts are returned on every path.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Первый этап обработки: обновляет заказ и кухонный заказ в контексте события
/// и прерывает обработку событий, которые ничего не меняют.
/// </summary>
internal sealed class OrderFilter : IOrderFilter, IHasCache
{
    private readonly IPluginLogger _logger;
    private readonly IPluginContextService _pluginContextService;
    private readonly IOrderDataExtractor _orderDataExtractor;

    /// <summary>
    /// Последняя ревизия кухонного заказа, пришедшая в фильтр.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, int> _lastRevisionByKitchenOrderId = new();

    public OrderFilter(IPluginLogger logger, IPluginContextService pluginContextService, IOrderDataExtractor orderDataExtractor)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
        CheckThat.IsNotNull(orderDataExtractor, nameof(orderDataExtractor));

        _logger = logger;
        _pluginContextService = pluginContextService;
        _orderDataExtractor = orderDataExtractor;
    }

    /// <summary>
    /// After a clear, the next event for each kitchen order that can be found passes as a first
    /// sighting.
    /// </summary>
    public void ClearCache() => _lastRevisionByKitchenOrderId.Clear();

    public (EventContext, BumpContext) FilterOrder(EventContext eventContext, BumpContext bumpContext)
    {
        var logPrefix = GetLogPrefix(eventContext);

        var kitchenOrder = _pluginContextService.TryGetKitchenOrderById(eventContext.KitchenOrder.Id);
        // An empty BaseOrderId aborts the event just like a missing kitchen order.
        if (kitchenOrder == null || kitchenOrder.BaseOrderId == Guid.Empty)
        {
            _logger.Warning($"{logPrefix} Kitchen order or its base order id was not found. Skip the event.");
            eventContext.Abort();
            return (eventContext, bumpContext);
        }

        var order = _pluginContextService.TryGetOrderById(kitchenOrder.BaseOrderId);
        if (order == null)
        {
            _logger.Warning($"{logPrefix} Order [{kitchenOrder.BaseOrderId}] was not found. Skip the event.");
            eventContext.Abort();
            return (eventContext, bumpContext);
        }

        eventContext.SetKitchenOrder(kitchenOrder);
        eventContext.SetOrder(order);

        if (!HasChanges(kitchenOrder, order, bumpContext))
        {
            _logger.Information($"{logPrefix} Kitchen order revision [{kitchenOrder.Revision}] has no changes. Skip the event.");
            eventContext.Abort();
        }

        return (eventContext, bumpContext);
    }

    private bool HasChanges(IKitchenOrder kitchenOrder, IOrder order, BumpContext bumpContext)
    {
        var hasLastRevision = _lastRevisionByKitchenOrderId.TryGetValue(kitchenOrder.Id, out var lastRevision);
        // Updated before any early return; lastRevision keeps the old value for the check at the
        // end. Example: with 5 stored, an incoming 3 keeps 5, and an incoming 7 stores 7.
        _lastRevisionByKitchenOrderId[kitchenOrder.Id] = hasLastRevision ? Math.Max(lastRevision, kitchenOrder.Revision) : kitchenOrder.Revision;

        // A bump for this kitchen order always passes.
        if (bumpContext != null && bumpContext.OrderId == kitchenOrder.Id)
        {
            return true;
        }

        var orderData = _orderDataExtractor.GetOrderData(kitchenOrder);
        // Also counted as a change: no saved data, a recomputed status that differs from the saved
        // one, or a closed order whose ProcessedPaymentsSum equals ResultSum.
        if (orderData == null
            || orderData.OrderStatus != OrderDataExtractor.GetOrderStatus(orderData, order, order.ProcessedPaymentsSum == order.ResultSum)
            || (order.Status == OrderStatus.Closed && order.ProcessedPaymentsSum == order.ResultSum))
        {
            return true;
        }

        // This is the first event for this id since start or since the last ClearCache.
        if (!hasLastRevision)
        {
            return true;
        }

        // Example: with 5 stored, an incoming 5 gives false without comparing items, and an
        // incoming 6 with a modifier whose status differs from saved data gives true.
        return kitchenOrder.Revision > lastRevision && HasItemChanges(kitchenOrder, orderData);
    }

    private static bool HasItemChanges(IKitchenOrder kitchenOrder, Order orderData)
    {
        // Only product items and their modifiers are compared, and the loop stops at the first
        // difference.
        foreach (var item in kitchenOrder.Items.OfType<IKitchenOrderProductItem>())
        {
            if (IsItemChanged(orderData, item.Id, item.ProcessingStatus, item.Deleted)
                || item.Modifiers.Any(modifier => IsItemChanged(orderData, modifier.Id, modifier.ProcessingStatus, modifier.Deleted)))
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsItemChanged(Order orderData, Guid itemId, KitchenOrderItemProcessingStatus status, bool deleted)
    {
        var savedItem = orderData.OrderItems?.FirstOrDefault(item => item.Id == itemId);

        // A null OrderItems list or an id that is not in the saved data counts as changed.
        return savedItem == null || savedItem.ProcessingStatus != status || savedItem.IsDeleted != deleted;
    }

    private static string GetLogPrefix(EventContext eventContext)
        => $"[{eventContext.CorrelationId}][{nameof(OrderFilter)}][{eventContext.KitchenOrder.Id}]";
}
