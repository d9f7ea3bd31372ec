/*
 * Turns order and kitchen order change events into queued work items for the balancer. Each event
 * is wrapped in an EventContext with a new Guid and enqueued with a null bump context. Order
 * events first resolve their kitchen order through the plugin context; those without one are
 * logged and dropped. Kitchen order events are queued without an order.
 */
using System;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services
{
	/// <summary>
	/// Класс для обработки событий по заказу.
	/// </summary>
	internal sealed class OrderEventManager : IOrderEventManager
    {
        private readonly IPluginLogger _logger;
        private readonly IPluginContextService _pluginContextService;
        private readonly IEventQueueManager<(EventContext, BumpContext)> _eventQueueManager;

        public OrderEventManager(IPluginLogger logger, IPluginContextService pluginContextService, IEventQueueManager<(EventContext, BumpContext)> eventQueueManager)
        {
            CheckThat.IsNotNull(logger, nameof(logger));
            CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
            CheckThat.IsNotNull(eventQueueManager, nameof(eventQueueManager));
            _logger = logger;
            _pluginContextService = pluginContextService;
            _eventQueueManager = eventQueueManager;
        }

        /// <inheritdoc />
        public void Enqueue(EntityChangedEventArgs<IKitchenOrder> ctx)
        {
            // Only the kitchen order is passed, so the queued context holds a null order.
            Enqueue(ctx.Entity);
        }

        /// <inheritdoc />
        public void Enqueue(EntityChangedEventArgs<IOrder> ctx)
        {
            // The kitchen order is looked up from the order, and the result may be null.
            IKitchenOrder kitchenOrder = _pluginContextService.TryGetKitchenOrderByOrder(ctx.Entity);
            if (kitchenOrder is null)
            {
                _logger.Error($"Cannot retrieve kitchen order for order [{ctx.Entity.Id}].");
                return;
            }
            Enqueue(kitchenOrder, ctx.Entity);
        }

        private void Enqueue(IKitchenOrder kitchenOrder, IOrder order = null)
        {
            // Each event gets a fresh Guid, even when several events concern the same kitchen
            // order.
            var eventContext = new EventContext(Guid.NewGuid(), kitchenOrder, order);
            // The bump context is null for these events, so downstream item and state updates that
            // depend on it are skipped.
            _eventQueueManager.Enqueue((eventContext, null));
        }
    }
}
