// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Host.Entities;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// Front's orders and kitchen orders, in memory. Readers get snapshots; each change replaces the entity
    /// with a changed copy whose revision is one higher, and raises Front's change event for it.
    /// </summary>
    public sealed class FrontStore
    {
        private readonly object sync = new object();
        private readonly Dictionary<Guid, Order> orders = new Dictionary<Guid, Order>();
        private readonly Dictionary<Guid, KitchenOrder> kitchenOrders = new Dictionary<Guid, KitchenOrder>();
        private readonly Notifications notifications;

        public FrontStore(Notifications notifications)
        {
            this.notifications = notifications;
        }

        public Order TryGetOrder(Guid id)
        {
            lock (sync)
            {
                return orders.GetValueOrDefault(id);
            }
        }

        public Order TryGetOrderByNumber(int number)
        {
            lock (sync)
            {
                return orders.Values.FirstOrDefault(o => o.Number == number);
            }
        }

        public KitchenOrder TryGetKitchenOrder(Guid id)
        {
            lock (sync)
            {
                return kitchenOrders.GetValueOrDefault(id);
            }
        }

        public KitchenOrder TryGetKitchenOrderByOrderId(Guid orderId)
        {
            lock (sync)
            {
                return kitchenOrders.Values.FirstOrDefault(k => k.BaseOrderId == orderId);
            }
        }

        public List<KitchenOrder> GetKitchenOrders()
        {
            lock (sync)
            {
                return kitchenOrders.Values.ToList();
            }
        }

        public void Add(Order order, KitchenOrder kitchenOrder)
        {
            lock (sync)
            {
                orders.Add(order.Id, order);
                kitchenOrders.Add(kitchenOrder.Id, kitchenOrder);
                notifications.RaiseOrderChanged(order);
                notifications.RaiseKitchenOrderChanged(kitchenOrder);
            }
        }

        public Order ChangeOrder(Guid id, Action<Order> change)
        {
            lock (sync)
            {
                var order = (orders.GetValueOrDefault(id) ?? throw new InvalidOperationException($"No order {id}.")).Copy();
                change(order);
                order.Revision++;
                orders[id] = order;
                notifications.RaiseOrderChanged(order);
                return order;
            }
        }

        /// <summary>
        /// Changes a kitchen order. A change of plug-in data only (notify false) keeps the revision and raises no event:
        /// the stand-in does not echo a plug-in's own external data back to it.
        /// </summary>
        public KitchenOrder ChangeKitchenOrder(Guid id, Action<KitchenOrder> change, bool notify = true)
        {
            lock (sync)
            {
                var kitchenOrder = (kitchenOrders.GetValueOrDefault(id) ?? throw new InvalidOperationException($"No kitchen order {id}.")).Copy();
                change(kitchenOrder);
                kitchenOrders[id] = kitchenOrder;
                if (notify)
                {
                    kitchenOrder.Revision++;
                    notifications.RaiseKitchenOrderChanged(kitchenOrder);
                }

                return kitchenOrder;
            }
        }
    }
}
