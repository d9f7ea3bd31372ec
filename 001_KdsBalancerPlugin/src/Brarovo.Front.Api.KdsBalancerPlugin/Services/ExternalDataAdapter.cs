/*
 * Builds one kitchen-order payload from the pipeline contexts, sends it as an external
 * notification, and stores it as the order's external data through the external data manager.
 * SaveExternalData derives the deleted and paid flags and the queue list. Unless the bump context
 * asks for a clear, it fills one order action per terminal routing and per-item actions from the
 * routing context. A failure while saving is logged and swallowed, so the next stage still
 * receives the same five contexts.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services {

    #region Class ExternalDataAdapter
    /// <summary>
    /// Реализация сервиса управления внешними данными заказов в системе.
    /// </summary>
    internal sealed class ExternalDataAdapter : IExternalDataAdapter {

        private readonly IPluginLogger _logger;
        private readonly IExternalDataManager _externalDataManager;

        #region Constructors

        public ExternalDataAdapter(IPluginLogger logger, IExternalDataManager externalDataManager) {
            CheckThat.IsNotNull(logger, nameof(logger));
            CheckThat.IsNotNull(externalDataManager, nameof(externalDataManager));
            _logger = logger;
            _externalDataManager = externalDataManager;
        }
        #endregion

        #region Methods

        /// <summary> 
        /// Обновление информации о статусе заказа на кухне в данных заказа. 
        /// </summary> 
        /// <param name="eventContext">Принятые данные для обработки</param> 
        /// <param name="bumpContext">Контекст с информацией о статустах заказа и групп в очереди</param> 
        /// <param name="orderContext">Контекст с информацией о заказе на кухне</param> 
        /// <param name="queueContext">Контекст с информацией о очередях распределения заказов и группах в них</param> 
        /// <param name="routingContext">Контекст с информацией о распределении заказа</param> 
        /// <returns>Контексты для дальнейшей обработки в цепочке этапов работы плагина с заказами на кухне</returns> 
        public (EventContext, BumpContext, OrderContext, QueueContext, TerminalRoutingContext) SaveExternalData(
            EventContext eventContext, BumpContext bumpContext, OrderContext orderContext, QueueContext queueContext, TerminalRoutingContext routingContext) {
            // Every log line from this call carries the same prefix, e.g.
            // "[corr][ExternalDataAdapter][orderId]", so one order's processing can be traced
            // across stages.
            var logPrefix = GetLogPrefix(eventContext);
            // Deleted and Paid are both derived from the single order status, so at most one of
            // them is true.
            var deleted = orderContext.OrderStatus == OrderStatus.Deleted;
            var paid = orderContext.OrderStatus == OrderStatus.Closed;
            // Built before the payload because both Queue and Queues are set from it.
            KitchenOrderQueueData[] queues = ConvertQueues(queueContext);

#pragma warning disable 612, 618
            var kitchenOrderData = new KitchenOrderData {
                Deleted = deleted,
                Paid = paid,
                OrderState = orderContext.OrderStatus,
                State = orderContext.State,
                Clear = bumpContext?.NeedToClear ?? false,
                Actions = new List<KVSAction>(),
                Items = new List<KitchenOrderItemData>(),
                DeletedItems = orderContext.SavedDeletedItems.Select(item => new DeletedItemState {
                    Id = item.ItemId,
                    State = (int)item.ProcessingStatus
                }).ToList(),
                Queue = queues.FirstOrDefault(),
                Queues = queues
            };
#pragma warning restore 612, 618

            // With a clear request the payload is still sent and saved, but with empty Actions and
            // Items lists.
            if (!kitchenOrderData.Clear) {
                UpdateKitchenOrderData(kitchenOrderData, orderContext, routingContext, logPrefix);
            }

            // The notification's result only controls whether a log line is written; a false
            // result does not stop the save below.
            if (_externalDataManager.TrySendKitchenOrderNotification(kitchenOrderData)) {
                _logger.Information(logPrefix + " Send external " + $"notification for kitchen order [{orderContext.KitchenOrderId}]");
            }

            try {

                // Runs even if the notification failed, so the stored external data reflects this
                // payload regardless of delivery.
                _externalDataManager.SaveKitchenOrderData(eventContext.KitchenOrder, kitchenOrderData);
                _logger.Information($"{logPrefix} Update external data for kitchen order [{orderContext.KitchenOrderId}]");
            } catch (Exception exception) {
                _logger.Error(exception, logPrefix + " Got error updating order's external data.");
            }

            // The contexts are passed through as given so the adapter can sit in the chain of
            // plugin stages.
            return (eventContext, bumpContext, orderContext, queueContext, routingContext);
        }

        private void UpdateKitchenOrderData(KitchenOrderData kitchenOrderData, OrderContext orderContext, TerminalRoutingContext routingContext, string logPrefix) {
            // Each terminal routing adds exactly one order-level action, so two routed terminals
            // give two entries in Actions.
            foreach (var terminalRouting in routingContext.TerminalsRouting) {
                kitchenOrderData.Actions.Add(GetOrderAction(terminalRouting));

                // All order items in one terminal routing item have same processing status
                foreach (var orderItemRouting in terminalRouting.OrderItemsRouting) {
                    AddOrUpdateKitchenOrderItemData(kitchenOrderData, terminalRouting, orderItemRouting, orderContext, logPrefix);
                }
            }
        }

        private void AddOrUpdateKitchenOrderItemData(KitchenOrderData kitchenOrderData, TerminalRoutingInfo terminalRouting, OrderItemRoutingInfo orderItemRouting, OrderContext orderContext, string logPrefix) {
            // Routing refers to items by id; the item must also exist in the order context to
            // provide its deleted flag and parent id.
            var itemInfo = orderContext.KitchenItems.FirstOrDefault(item => item.Id == orderItemRouting.ItemId);
            if (itemInfo == null) {
                _logger.Error(
                    $"{logPrefix} Cannot find kitchen item [{orderItemRouting.ItemId}] in " +
                    "order context, but this item is presented in routing context.");

                // A routing entry without a matching kitchen item is skipped rather than added
                // with incomplete data.
                return;
            }

            // Items are keyed by id so an item routed to several terminals appears once. For
            // example, routing to terminals A and B yields one item entry with two actions.
            var kitchenItemData = kitchenOrderData.Items
                .FirstOrDefault(i => i.Id == itemInfo.Id);
            if (kitchenItemData == null) {
                kitchenItemData = new KitchenOrderItemData {
                    Id = itemInfo.Id,
                    Deleted = itemInfo.Deleted,
                    ParentItemId = itemInfo.ParentId,
                    Actions = new List<KVSAction>()
                };
                kitchenOrderData.Items.Add(kitchenItemData);
            }

            // One item action is appended per terminal routing that lists this item, whether the
            // entry is new or existing.
            kitchenItemData.Actions.Add(GetItemAction(terminalRouting, orderItemRouting));
        }

        /// <summary>
        /// Maps each queue-type entry to its group code, queue code and queue type code, preserving
        /// the context's order.
        /// </summary>
        private static KitchenOrderQueueData[] ConvertQueues(QueueContext queueContext) {
            return queueContext.QueuesByQueueTypes
                .Select(qbqt => new KitchenOrderQueueData {
                    GroupCode = qbqt.QueueData.QueueGroupCode,
                    QueueCode = qbqt.QueueData.Queue.Code,
                    QueueTypeCode = qbqt.QueueTypeCode
                })
                .ToArray();
        }

        private static KVSAction GetOrderAction(TerminalRoutingInfo terminalRouting) {
            // The next status becomes the bump target. When there is none, the target stays null
            // and bumping is denied on that terminal.
            int? newState = terminalRouting.NextOrderStatus.HasValue
                ? (int)terminalRouting.NextOrderStatus
                : null;

            return new KVSAction {
                Resolution = new PredicateResolution {
                    ViewMode = terminalRouting.ViewMode,
                    BumpToStatusCode = newState,
                    Action = newState.HasValue
                        ? Models.Enums.KVSAccessLevel.Allowed
                        : Models.Enums.KVSAccessLevel.Denied
                },
                TerminalCode = terminalRouting.TerminalCode
            };
        }

        /// <summary>
        /// Same rule as the order action, but driven by the item's own next status while view mode
        /// and terminal come from the terminal routing.
        /// </summary>
        private static KVSAction GetItemAction(TerminalRoutingInfo terminalRouting, OrderItemRoutingInfo orderItemRouting) {
            int? newState = orderItemRouting.NextItemStatus.HasValue
                ? (int)orderItemRouting.NextItemStatus
                : null;

            return new KVSAction {
                Resolution = new PredicateResolution {
                    ViewMode = terminalRouting.ViewMode,
                    BumpToStatusCode = newState,
                    Action = newState.HasValue
                        ? Models.Enums.KVSAccessLevel.Allowed
                        : Models.Enums.KVSAccessLevel.Denied
                },
                TerminalCode = terminalRouting.TerminalCode
            };
        }

        private static string GetLogPrefix(EventContext eventContext) {
            return $"[{eventContext.CorrelationId}][{nameof(ExternalDataAdapter)}][{eventContext.KitchenOrder.Id}]";
        }
        #endregion
    }
    #endregion
}
