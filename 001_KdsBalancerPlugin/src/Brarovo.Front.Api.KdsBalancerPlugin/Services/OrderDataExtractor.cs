/*
 * Builds the order context for a kitchen order event by merging the live order and kitchen order
 * with a stored Order record. ExtractOrderData flattens kitchen items and their modifiers into one
 * list. It then loads the stored record from an in-memory cache or the repository, and either
 * creates it or merges item statuses, bump-driven state, the skip car flag and the order status
 * into it. It writes to the repository only when one of these steps reports a change. Every add or
 * update also puts the record into the cache under its Id, so repeated events for the same order
 * skip the repository until ClearCache runs. This class only ever raises the skip car flag from
 * false to true, using the external data manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services
{
	/// <summary>
    /// Класс для работы с данными заказов.
    /// </summary>
    internal sealed class OrderDataExtractor : IOrderDataExtractor, IHasCache
    {
        private readonly IPluginLogger _logger;
        private readonly IOrderRepository _orderRepository;
        private readonly IExternalDataManager _externalDataManager;
        private readonly TimeProvider _timeProvider;
        /// <summary>
        /// Holds the same Order instances that callers receive and mutate, keyed by the record's
        /// Id, which GetOrderData looks up with the kitchen order id. Entries are never removed one
        /// by one; only ClearCache empties the cache.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Order> _cachedData;

        public OrderDataExtractor(IPluginLogger logger, IOrderRepository orderRepository, IExternalDataManager externalDataManager, TimeProvider timeProvider)
        {
            // Each dependency is checked before any field is assigned, so a constructed instance
            // never holds a null collaborator.
            CheckThat.IsNotNull(logger, nameof(logger));
            CheckThat.IsNotNull(orderRepository, nameof(orderRepository));
            CheckThat.IsNotNull(externalDataManager, nameof(externalDataManager));
            CheckThat.IsNotNull(timeProvider, nameof(timeProvider));
            _logger = logger;
            _orderRepository = orderRepository;
            _externalDataManager = externalDataManager;
            _timeProvider = timeProvider;
            _cachedData = new ConcurrentDictionary<Guid, Order>();
        }

        /// <inheritdoc />
        public void ClearCache()
        {
            _cachedData.Clear();
        }

        /// <inheritdoc />
        public void UpdateSkipCarValue(Order orderData, string logPrefix)
        {
            // A null record is ignored silently rather than reported.
            if (orderData is null)
            {
                return;
            }
            // The database is written only when the external source turned the flag on for a
            // record that had it off; every other outcome, including a lookup failure, leaves
            // storage untouched.
            if (!UpdateSkipCarValueInternal(orderData, logPrefix))
            {
                return;
            }
            _logger.Information($"{logPrefix} Update order data in database.");
            UpdateOrderData(orderData);
        }

        /// <inheritdoc />
        public Order GetOrderData(IKitchenOrder kitchenOrder)
        {
            // A cache hit returns the shared instance itself, so changes made by ExtractOrderData
            // are visible to later events without re-reading storage.
            if (_cachedData.TryGetValue(kitchenOrder.Id, out Order cachedOrder))
            {
                return cachedOrder;
            }
            // A miss is not added to the cache here; it enters the cache only once the record is
            // next added or updated. A null result means no record exists, and ExtractOrderData
            // then creates one.
            return _orderRepository.GetOrderWithItems(kitchenOrder.Id);
        }

        /// <inheritdoc />
        public (EventContext, BumpContext, OrderContext) ExtractOrderData(EventContext eventContext, BumpContext bumpContext)
        {
            IKitchenOrder kitchenOrder = eventContext.KitchenOrder;
            IOrder order = eventContext.Order;
            string logPrefix = GetLogPrefix(eventContext);
            _logger.Information($"{logPrefix} Extract order's info.");
            Guid[] paymentTypeIds = order.Payments.Select(payment => payment.Type.Id).ToArray();
            // Payment counts as processed only on exact equality: 500 processed of a 500 result
            // gives true, while 300 of 500 or 600 of 500 gives false.
            bool isPaymentProcessed = order.ProcessedPaymentsSum == order.ResultSum;
            List<KitchenOrderItem> kitchenOrderItems = GetKitchenOrderItems(eventContext.KitchenOrder);
            // The lookup uses the kitchen order id, which is also the id the record is created
            // with below.
            Order orderData = GetOrderData(kitchenOrder);
            if (orderData is null)
            {
                orderData = CreateNewOrderData(eventContext, kitchenOrderItems, isPaymentProcessed, logPrefix);
            }
            else
            {
                UpdateOrderData(orderData, kitchenOrderItems, bumpContext, order, isPaymentProcessed, logPrefix);
            }
            // Deleted items are read from the stored record after the merge, so items deleted by
            // earlier events are included, with their stored status.
            DeletedKitchenItem[] deletedKitchenItems = orderData.OrderItems
                .Where(item => item.IsDeleted)
                .Select(item => new DeletedKitchenItem(item.Id, item.ProcessingStatus))
                .ToArray();
            // Null when the kitchen order has no order type.
            Guid? orderTypeId = kitchenOrder.OrderType?.Id;
            _logger.Information($"{logPrefix} Order info:"
                + $"\nNumber [{eventContext.Order.Number}],"
                + $"\nStatus [{orderData.OrderStatus}],"
                + $"\nState [{orderData.State}],"
                + $"\nKitchen status [{kitchenOrder.ProcessingStatus}],"
                + $"\nSkip car [{orderData.SkipCar}],"
                + $"\nPayment processed [{isPaymentProcessed}],"
                + $"\nOrder type id [{orderTypeId}],"
                + $"\nDeleted items count [{deletedKitchenItems.Length}]");
            // The context mixes live kitchen order values with the stored status, state and skip
            // car flag, which may have just been recalculated above.
            OrderContext orderContext = new OrderContext(
                kitchenOrder.BaseOrderId,
                kitchenOrder.Id,
                kitchenOrder.Number,
                orderData.OrderStatus,
                orderData.State,
                kitchenOrder.OriginName,
                isPaymentProcessed,
                orderData.SkipCar,
                paymentTypeIds,
                orderTypeId,
                kitchenOrder.ProcessingStatus,
                kitchenOrderItems,
                deletedKitchenItems);
            return (eventContext, bumpContext, orderContext);
        }

        /// <summary>
        /// Получить позиции кухонного заказа.
        /// </summary>
        private List<KitchenOrderItem> GetKitchenOrderItems(IKitchenOrder kitchenOrder)
        {
            var items = new List<KitchenOrderItem>();
            // Only product items are taken; any other item type in the kitchen order is skipped.
            // Each product is followed directly by its modifiers, which point back to it through
            // the parent id.
            foreach (IKitchenOrderProductItem kitchenItem in kitchenOrder.Items.OfType<IKitchenOrderProductItem>())
            {
                // Product rows have no parent, and their modifier, amount-independence and
                // separate flags are fixed to false.
                items.Add(new KitchenOrderItem(
                    kitchenItem.Id,
                    kitchenParentId: null,
                    kitchenItem.Product.Name,
                    kitchenItem.Product.Id,
                    kitchenItem.ProcessingStatus,
                    kitchenItem.Kitchen.Id,
                    kitchenItem.Amount,
                    kitchenItem.Deleted,
                    isModifier: false,
                    amountIndependent: false,
                    isSeparate: false));
                foreach (IKitchenOrderModifierItem modifier in kitchenItem.Modifiers)
                {
                    items.Add(new KitchenOrderItem(
                        modifier.Id,
                        kitchenParentId: kitchenItem.Id,
                        modifier.Product.Name,
                        modifier.Product.Id,
                        modifier.ProcessingStatus,
                        modifier.Kitchen.Id,
                        modifier.Amount,
                        modifier.Deleted,
                        isModifier: true,
                        amountIndependent: modifier.AmountIndependentOfParentAmount,
                        isSeparate: modifier.IsSeparate));
                }
            }
            return items;
        }

        /// <summary>
        /// Обновить данные о заказе.
        /// </summary>
        private void UpdateOrderData(Order orderData)
        {
            // The cache is updated before the repository, and the same instance is stored whether
            // or not the key already exists.
            _cachedData.AddOrUpdate(orderData.Id, _ => orderData, (_, previous) => orderData);
            _orderRepository.Update(orderData);
        }

        /// <summary>
        /// Добавить данные о заказе.
        /// </summary>
        private void AddOrderData(Order orderData)
        {
            _cachedData.AddOrUpdate(orderData.Id, _ => orderData, (_, previous) => orderData);
            _orderRepository.Add(orderData);
        }

        /// <summary>
        /// Создать данные о заказе.
        /// </summary>
        private Order CreateNewOrderData(EventContext eventContext, List<KitchenOrderItem> kitchenOrderItems, bool isPaymentProcessed, string logPrefix)
        {
            // A new record starts as Queued with skip car off. The skip car lookup runs before the
            // status is set, because GetOrderStatus reads the flag. For example, an external true
            // value keeps a fully paid order at its live status instead of Closed.
            Order orderData = Order.Create(eventContext.KitchenOrder.Id, eventContext.KitchenOrder.Number, eventContext.Order.Status, KitchenOrderState.Queued, false);
            UpdateSkipCarValueInternal(orderData, logPrefix);
            UpdateOrderStatus(orderData, eventContext.Order, isPaymentProcessed);
            foreach (KitchenOrderItem item in kitchenOrderItems)
            {
                // Every kitchen item, deleted or not, is added directly, so the new record mirrors
                // the full flattened list.
                orderData.OrderItems.Add(OrderItem.Create(item.Id, orderData.Id, item.ProductId, item.Amount, item.ProductName, item.ProcessingStatus, item.Deleted, item.IsSeparate));
            }
            _logger.Information($"{logPrefix} Create order data in database.");
            AddOrderData(orderData);
            return orderData;
        }

        /// <summary>
        /// Построить данные о заказе.
        /// </summary>
        private void UpdateOrderData(Order orderData, List<KitchenOrderItem> items, BumpContext bumpContext, IOrder order, bool isPaymentProcessed, string logPrefix)
        {
            // All four steps run without short-circuiting so each one applies its change. Skip car
            // is refreshed before the status because GetOrderStatus depends on it.
            bool isOrderItemsChanged = UpdateOrderItems(orderData, items, bumpContext);
            bool isStateChanged = UpdateState(orderData, bumpContext);
            bool isSkipCarChanged = UpdateSkipCarValueInternal(orderData, logPrefix);
            bool isOrderStatusChanged = UpdateOrderStatus(orderData, order, isPaymentProcessed);
            // At most one repository write per event, made only if any step reported a change.
            if (!(isOrderItemsChanged || isStateChanged || isSkipCarChanged || isOrderStatusChanged))
            {
                return;
            }
            _logger.Information($"{logPrefix} Update order data in database.");
            UpdateOrderData(orderData);
        }

        /// <summary>
        /// Обновить продукты у заказа.
        /// </summary>
        private bool UpdateOrderItems(Order orderData, List<KitchenOrderItem> kitchenOrderItems, BumpContext bumpContext)
        {
            bool isChanged = false;
            // Stored items missing from the kitchen list are left as they are; only items present
            // in the event are added or changed.
            foreach (KitchenOrderItem item in kitchenOrderItems)
            {
                // A linear search by id over the stored items for each kitchen item.
                OrderItem savedItem = orderData.OrderItems.FirstOrDefault(i => i.Id == item.Id);
                if (savedItem is null)
                {
                    orderData.AddItem(OrderItem.Create(item.Id, orderData.Id, item.ProductId, item.Amount, item.ProductName, item.ProcessingStatus, item.Deleted, item.IsSeparate));
                    isChanged = true;
                }
                else if (item.Deleted)
                {
                    // The deletion and the kitchen status are copied once, on the first event that
                    // shows the item deleted. Later events for an already deleted item can change
                    // its status only through the bump context.
                    if (!savedItem.IsDeleted)
                    {
                        savedItem.Delete();
                        savedItem.UpdateStatus(item.ProcessingStatus);
                        isChanged = true;
                    }
                    // Runs after the kitchen status is copied, so a matching bump update overrides
                    // it.
                    if (UpdateFromBumpContext(item, savedItem, bumpContext))
                    {
                        isChanged = true;
                    }
                }
                else if (savedItem.ProcessingStatus != item.ProcessingStatus)
                {
                    // For items that are not deleted, only a status difference counts as a change;
                    // amount or name changes in the kitchen item are not copied.
                    savedItem.UpdateStatus(item.ProcessingStatus);
                    isChanged = true;
                }
            }
            return isChanged;
        }

        /// <summary>
        /// Обновить данные из контекста нажатия на кон.
        /// </summary>
        private bool UpdateFromBumpContext(KitchenOrderItem item, OrderItem savedItem, BumpContext bumpContext)
        {
            // Events without a bump context, such as those queued by OrderEventManager, never
            // override item statuses.
            if (bumpContext is null)
            {
                return false;
            }
            // A null update list counts as no update. If several updates share an item id, the
            // first one wins.
            OrderItemUpdate bumpUpdate = bumpContext.ItemUpdates?.FirstOrDefault(u => u.ItemId == item.Id);
            if (bumpUpdate is null)
            {
                return false;
            }
            if (bumpUpdate.UpdatedStatus == savedItem.ProcessingStatus)
            {
                return false;
            }
            savedItem.UpdateStatus(bumpUpdate.UpdatedStatus);
            return true;
        }

        /// <summary>
        /// Обновить признак skipCar по заказу.
        /// </summary>
        /// <returns>Признак - нужно ли обновить данные в БД?</returns>
        private bool UpdateSkipCarValueInternal(Order orderData, string logPrefix)
        {
            // Once set, the flag is kept and the external source is not queried again for this
            // record.
            if (orderData.SkipCar)
            {
                return false;
            }
            bool skipCarValue;
            try
            {
                // The method name is passed to the external data manager as a caller label.
                skipCarValue = _externalDataManager.IsSkipCar(orderData.Id, nameof(UpdateSkipCarValueInternal));
            }
            catch (Exception e)
            {
                // A failed lookup is logged and treated as no change, so order processing
                // continues with the current flag.
                _logger.Error(e, $"{logPrefix} Cannot retrieve skip car value in external data.");
                return false;
            }
            // Here the flag is false, so this passes only when the external source returns true.
            if (orderData.SkipCar == skipCarValue)
            {
                return false;
            }
            orderData.SetSkipCarStatus(skipCarValue);
            return true;
        }

        /// <summary>
        /// Обновить статус заказа.
        /// </summary>
        /// <returns>Обновление в БД требуется?</returns>
        private bool UpdateOrderStatus(Order orderData, IOrder order, bool isPaymentProcessed)
        {
            var orderStatus = GetOrderStatus(orderData, order, isPaymentProcessed);
            // Comparing with the stored status avoids a write when the derived status is
            // unchanged.
            if (orderStatus == orderData.OrderStatus)
            {
                return false;
            }
            orderData.UpdateOrderStatus(orderStatus);
            return true;
        }

        /// <summary>
        /// Статус заказа для сохранения: полностью оплаченный заказ без skipCar считается закрытым.
        /// </summary>
        internal static OrderStatus GetOrderStatus(Order orderData, IOrder order, bool isPaymentProcessed)
        {
            var orderStatus = order.Status;
            // Example: skip car off, fully paid, live status not Deleted gives Closed. With skip
            // car on, or an unpaid order, the live status is kept. A Deleted status is never
            // replaced.
            if (!orderData.SkipCar && isPaymentProcessed && order.Status != OrderStatus.Deleted)
            {
                orderStatus = OrderStatus.Closed;
            }
            return orderStatus;
        }

        /// <summary>
        /// Обновить состояние заказа на кухне.
        /// </summary>
        private bool UpdateState(Order orderData, BumpContext bumpContext)
        {
            // A change is reported whenever a new state is present, even if it equals the current
            // one, so a bump with a state always causes a write.
            if (bumpContext is null || !bumpContext.NewOrderState.HasValue)
            {
                return false;
            }
            orderData.UpdateState(bumpContext.NewOrderState.Value);
            return true;
        }

        /// <summary>
        /// The prefix combines the correlation id, the class name and the kitchen order id, so log
        /// lines for one event can be grouped.
        /// </summary>
        private static string GetLogPrefix(EventContext eventContext) => $"[{eventContext.CorrelationId}][{nameof(OrderDataExtractor)}][{eventContext.KitchenOrder.Id}]";
    }
}
