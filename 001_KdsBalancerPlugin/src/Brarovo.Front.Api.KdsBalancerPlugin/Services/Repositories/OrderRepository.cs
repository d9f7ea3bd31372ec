/*
 * Persists orders and their items in the Order and OrderItem tables. Add and Update run every
 * statement on the single transaction that ActionWithTransaction passes to the callback. Reads
 * LEFT JOIN orders to items and use Dapper multi-mapping, which yields one Order object per joined
 * row with at most one item attached. GetResultOrders then merges those rows back into one Order
 * per Id. Update chooses between deleting all items and updating plus inserting them, depending on
 * whether the order's item list is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Dapper;

using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using OrderQueryHelpers = Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers.QueryHelpers<
                          Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities.Order>;
using OrderItemQueryHelpers = Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers.QueryHelpers<
                              Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities.OrderItem>;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories
{
    internal sealed class OrderRepository : BaseRepository, IOrderRepository
    {
        public OrderRepository(IDbContext dbContext, IPluginLogger logger) : base(dbContext, logger)
        {

        }

        #region Публичные методы

        public void Add(Order order)
        {
            string insertOrderSql =
                @"
INSERT INTO ""Order""
(" + OrderQueryHelpers.ColumnNames + @")
VALUES
" + OrderQueryHelpers.GetColumnValues(order) + @"
";
            ActionWithTransaction((connection, transaction) =>
            {
                connection.Execute(insertOrderSql, transaction: transaction);

                // Inserting items only when some exist avoids sending an INSERT with an empty
                // VALUES list. A new order with no items stores just the order row.
                if (order.OrderItems.Count != 0)
                {
                    InsertOrderItems(order, connection, transaction);
                }
            });
        }

        public Order GetOrderWithItems(Guid orderId)
        {
            string getOrderDataSql =
                @"
SELECT *
FROM ""Order"" o
LEFT JOIN ""OrderItem"" oi ON o.Id = oi.OrderId
WHERE o.Id = @Id;
";

            // Dapper splits each row at the second Id column by default, so the OrderItem columns
            // must follow the Order columns. An order without items still yields one row, with a
            // null item.
            return GetData(connection => GetResultOrders(connection.Query<Order, OrderItem, Order>(
                getOrderDataSql,
                (order, orderItem) =>
                {
                    SetOrderListsIfNull(order);
                    if (orderItem == null)
                    {
                        return order;
                    }

                    // Each row produces a fresh Order object, so its list holds only this row's
                    // item; GetResultOrders merges the rows later.
                    order.OrderItems.Add(orderItem);
                    return order;
                }, new
                {
                    Id = orderId.ToString()
                })).FirstOrDefault());
        }

        public void Update(Order order)
        {
            ActionWithTransaction((connection, transaction) =>
            {
                UpdateOrder(connection, transaction, order);

                // Only an empty list deletes stored items. A non-empty list updates and adds items
                // but leaves stored items that are absent from it in place.
                if (order.OrderItems.Count == 0)
                {
                    DeleteOrderItems(connection, transaction, order);
                }
                else
                {
                    // The update matches existing rows by Id, and Dapper runs it once per item.
                    // The insert that follows adds rows that are new, and INSERT OR IGNORE skips
                    // rows that already exist and would conflict.
                    UpdateOrderItems(connection, transaction, order);
                    InsertOrderItems(order, connection, transaction);
                }
            });
        }

        public Order[] GetOrdersWithItems(IEnumerable<Guid> orderIds)
        {
            string getOrdersSql =
                @"
SELECT *
FROM ""Order"" o
LEFT JOIN ""OrderItem"" oi ON o.Id = oi.OrderId
WHERE o.Id IN @Id;
";

            // Dapper expands IN @Id with the sequence of id strings into one parameter per id.
            // Requested ids that have no order are absent from the result.
            return GetData(connection => GetResultOrders(connection.Query<Order, OrderItem, Order>(
                getOrdersSql,
                (order, orderItem) =>
                {
                    SetOrderListsIfNull(order);
                    if (orderItem == null)
                    {
                        return order;
                    }

                    order.OrderItems.Add(orderItem);
                    return order;
                }, new
                {
                    Id = orderIds.Select(id => id.ToString())
                })).ToArray());
        }

        #endregion

        #region Приватные методы

        private static void InsertOrderItems(Order order, IDbConnection connection, IDbTransaction transaction)
        {
            string insertOrderItemsSql =
                @"
INSERT OR IGNORE INTO ""OrderItem"" 
(" + OrderItemQueryHelpers.ColumnNames + @")
VALUES
" + string.Join(",\n", order.OrderItems.Select(OrderItemQueryHelpers.GetColumnValues)) + @"
";

            connection.Execute(insertOrderItemsSql, transaction: transaction);
        }

        /// <summary>
        /// This makes OrderItems non-null, so the mapping lambdas can call Add and GetResultOrders
        /// can read Count.
        /// </summary>
        private static void SetOrderListsIfNull(Order order)
        {
            if (order.OrderItems == null)
            {
                order.SetOrderItems(new List<OrderItem>());
            }
        }

        private static void DeleteOrderItems(IDbConnection connection, IDbTransaction transaction, Order order)
        {
            string deleteOrderItemsSql =
                @"
DELETE FROM ""OrderItem"" 
WHERE OrderId = @OrderId;";

            connection.Execute(deleteOrderItemsSql, new
            {
                OrderId = order.Id.ToString()
            }, transaction);
        }

        private static void UpdateOrderItems(IDbConnection connection, IDbTransaction transaction, Order order)
        {

            string updateOrderItemsSql =
                @"
UPDATE ""OrderItem""
SET 
    ProductId = @ProductId,
    ProductQuantity = @ProductQuantity,
    Name = @Name,
    ProcessingStatus = @ProcessingStatus,
    IsDeleted = @IsDeleted
WHERE Id = @Id;";

            // Passing a sequence runs the UPDATE once per item. Enum and bool fields go through
            // Dapper's own parameter conversion.
            connection.Execute(updateOrderItemsSql, order.OrderItems.Select(i => new
            {
                Id = i.Id.ToString(),
                ProductId = i.ProductId.ToString(),
                i.ProductQuantity,
                i.Name,
                i.ProcessingStatus,
                i.IsDeleted
            }), transaction);
        }

        private static void UpdateOrder(IDbConnection connection, IDbTransaction transaction, Order order)
        {
            string updateOrderSql =
                @"
UPDATE ""Order"" 
SET 
    OrderNumber = @OrderNumber,
    OrderStatus = @OrderStatus,
    State = @State,
    SkipCar = @SkipCar
WHERE Id = @Id;";

            // SkipCar is written as 1 or 0 rather than as a bool.
            connection.Execute(updateOrderSql, new
            {
                Id = order.Id.ToString(),
                order.OrderNumber,
                order.OrderStatus,
                order.State,
                SkipCar = order.SkipCar ? 1 : 0
            }, transaction);
        }

        /// <summary>
        /// Groups the per-row Order objects by Id and keeps the first one as the result. For
        /// example, order X with items a and b gives two objects holding [a] and [b], which become
        /// one Order with [a, b]. An order with no items keeps an empty list.
        /// </summary>
        private static IEnumerable<Order> GetResultOrders(IEnumerable<Order> orders)
        {
            return orders.GroupBy(o => o.Id).Select(g =>
            {
                Order order = g.First();
                // Single() relies on each per-row object holding exactly one item; rows with no
                // item have an empty list and are filtered out first.
                List<OrderItem> orderItems = g
                    .Where(o => o.OrderItems?.Count > 0)
                    .Select(o => o.OrderItems.Single()).ToList();
                order.SetOrderItems(orderItems);
                return order;
            });
        }

        #endregion
    }
}
