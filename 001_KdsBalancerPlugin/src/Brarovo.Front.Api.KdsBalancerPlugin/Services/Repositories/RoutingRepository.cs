/*
 * Persists order-to-terminal routings and their per-item routings with Dapper across two tables,
 * OrderTerminalRouting and OrderItemRouting, which the read joins on OrderTerminalRoutingId. Every
 * write runs inside ActionWithTransaction from BaseRepository, with parent rows written before
 * item rows in the same transaction, while reads go through GetData. Inserts build literal VALUES
 * lists through QueryHelpers. Updates, deletes and lookups bind parameters instead, and Guids are
 * passed as strings. GetWithItemsRouting rebuilds each parent and its items from a flat left-join
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories
{
    internal sealed class RoutingRepository : BaseRepository, IRoutingRepository
    {
        public RoutingRepository(
            IDbContext dbContext,
            IPluginLogger logger) : base(dbContext, logger)
        {
        }

        /// <summary>
        /// Inserts one parent row and, when it has items, all of its item rows in a single
        /// multi-row INSERT, within one transaction.
        /// </summary>
        public void Add(OrderTerminalRouting orderTerminalRouting)
        {
            // Column values are written into the SQL text by QueryHelpers, so this Execute call
            // binds no parameters.
            var insertOrderTerminalRoutingSql = $"\n" +
                                                $"INSERT INTO \"OrderTerminalRouting\"\n" +
                                                $"({QueryHelpers<OrderTerminalRouting>.ColumnNames})\n" +
                                                $"VALUES\n" +
                                                $"{QueryHelpers<OrderTerminalRouting>.GetColumnValues(orderTerminalRouting)}\n";

            ActionWithTransaction((connection, transaction) =>
            {
                connection.Execute(insertOrderTerminalRoutingSql, transaction: transaction);

                // An empty item list is skipped because an INSERT with no VALUES rows would not be
                // valid SQL.
                if (orderTerminalRouting.ItemRouting.Count != 0)
                    InsertOrderItemsRouting(orderTerminalRouting, connection, transaction);
            });
        }

        /// <summary>
        /// Returns every routing of the order, each with its item list. A routing without items
        /// gets an empty list, and an order without routings gives an empty array.
        /// </summary>
        public OrderTerminalRouting[] GetWithItemsRouting(Guid orderId)
        {
            var getOrderTerminalsRoutingSql = $"\n" +
                                              $"SELECT *\n" +
                                              $"FROM \"OrderTerminalRouting\" otr\n" +
                                              $"LEFT JOIN \"OrderItemRouting\" oir \n" +
                                              $"    ON otr.Id = oir.OrderTerminalRoutingId\n" +
                                              $"WHERE otr.OrderId = @OrderId;\n";

            return GetData(connection =>
            {
                // Dapper splits each joined row at the default "Id" split column. The second Id
                // column therefore begins the OrderItemRouting part.
                return connection
                    .Query<
                        OrderTerminalRouting,
                        OrderItemRouting,
                        OrderTerminalRouting>(
                        getOrderTerminalsRoutingSql,
                        (orderTerminalRouting, orderItemRouting) =>
                        {
                            // Ensures a non-null list so the Count check in the grouping step can
                            // read it.
                            if (orderTerminalRouting.ItemRouting == null)
                                orderTerminalRouting.SetOrderItemRouting(new List<OrderItemRouting>());

                            // A null item means the left join found no item row for this parent.
                            if (orderItemRouting is null)
                                return orderTerminalRouting;

                            orderTerminalRouting.AddItemRouting(orderItemRouting);
                            return orderTerminalRouting;
                        },
                        param: new { OrderId = orderId.ToString() })
                    .GroupBy(o => o.Id)
                    .Select(g =>
                    {
                        var otr = g.First();
                        var oir = g
                            .Where(o => o.ItemRouting != null && o.ItemRouting.Count != 0)
                            .Select(o => o.ItemRouting.Single()).ToList();
                        otr.SetOrderItemRouting(oir);
                        return otr;
                    })
                    .ToArray();
            });
        }

        /// <summary>
        /// Overwrites TerminalCode, NextOrderStatus and ViewMode of each routing, and
        /// NextItemStatus of each of its items, all matched by Id within one transaction. Nothing
        /// is inserted, and rows with no matching Id are left unchanged.
        /// </summary>
        public void Update(IEnumerable<OrderTerminalRouting> orderTerminalRoutings)
        {
            ActionWithTransaction((connection, transaction) =>
            {
                UpdateOrderTerminalRouting(connection, transaction, orderTerminalRoutings);

                // Reads ItemRouting of every routing, so none of those lists may be null.
                var itemsRouting = GetItemsRouting(orderTerminalRoutings);

                if (itemsRouting.Length != 0)
                    UpdateOrderItemsRouting(connection, transaction, itemsRouting);
            });
        }

        /// <summary>
        /// Inserts all given routings in one multi-row INSERT and all of their items in a second
        /// one. The sequence is enumerated twice, so pass a materialized collection. It must also
        /// hold at least one routing, because the parent INSERT always runs.
        /// </summary>
        public void AddMany(IEnumerable<OrderTerminalRouting> orderTerminalRoutings)
        {
            ActionWithTransaction((connection, transaction) =>
            {
                AddManyOrderTerminalRouting(connection, transaction, orderTerminalRoutings);

                var itemsRouting = GetItemsRouting(orderTerminalRoutings);

                if (itemsRouting.Length != 0)
                    AddManyOrderItemsRouting(connection, transaction, itemsRouting);
            });
        }

        /// <summary>
        /// Deletes the order's rows from OrderTerminalRouting; this statement does not touch
        /// OrderItemRouting.
        /// </summary>
        public void Remove(Guid orderId)
        {
            var removeOrderTerminalRoutingSql = $"\n" +
                                                $"DELETE FROM \"OrderTerminalRouting\"\n" +
                                                $"WHERE OrderId = @OrderId\n";
            
            var queryParams = new { OrderId = orderId.ToString() };
            ActionWithTransaction((connection, transaction) =>
            {
                connection.Execute(removeOrderTerminalRoutingSql, queryParams, transaction);
            });
        }

        /// <summary>
        /// Dapper converts the COUNT result to bool, so 0 gives false and any positive count, such
        /// as 3, gives true.
        /// </summary>
        public bool HasAny(Guid orderId)
        {
            var hasAnyOrderTerminalRoutingSql = $"\n" +
                                                $"SELECT COUNT(1)\n" +
                                                $"FROM \"OrderTerminalRouting\"\n" +
                                                $"WHERE OrderId = @OrderId\n";

            return GetData(connection =>
            {
                return connection.ExecuteScalar<bool>(hasAnyOrderTerminalRoutingSql, param: new { OrderId = orderId.ToString() });
            });
        }
        
        /// <summary>
        /// Flattens the items of all the given routings, preserving order. A null ItemRouting list
        /// throws here.
        /// </summary>
        private static OrderItemRouting[] GetItemsRouting(IEnumerable<OrderTerminalRouting> orderTerminalRoutings)
        {
            return orderTerminalRoutings.SelectMany(otr => otr.ItemRouting).ToArray();
        }
        /// <summary>
        /// Builds one INSERT with a VALUES tuple for each item of this routing. The values are
        /// written into the text, so only the transaction is passed.
        /// </summary>
        private static void InsertOrderItemsRouting(
            OrderTerminalRouting orderTerminalRouting,
            System.Data.IDbConnection connection,
            System.Data.IDbTransaction transaction)
        {
            var insertOrderItemsRoutingSql = $"\n" +
                                      $"INSERT INTO \"OrderItemRouting\" \n" +
                                      $"({QueryHelpers<OrderItemRouting>.ColumnNames})\n" +
                                      $"VALUES\n" +
                                      $"{string.Join(",\n", orderTerminalRouting.ItemRouting.Select(QueryHelpers<OrderItemRouting>.GetColumnValues))}\n";

            connection.Execute(insertOrderItemsRoutingSql, transaction: transaction);
        }

        /// <summary>
        /// Dapper runs the UPDATE once for each element of the parameter sequence, inside the given
        /// transaction. An item whose OrderTerminalRoutingId does not match its stored parent
        /// updates no row.
        /// </summary>
        private static void UpdateOrderItemsRouting(IDbConnection connection, IDbTransaction transaction, OrderItemRouting[] itemsRouting)
        {
            var updateOrderItemsRoutingSql = $"\n" +
                                             $"UPDATE \"OrderItemRouting\"\n" +
                                             $"SET NextItemStatus = @NextItemStatus\n" +
                                             $"WHERE Id = @Id AND OrderTerminalRoutingId = @OrderTerminalRoutingId;";

            var queryParameters = itemsRouting
                .Select(oir => new
                {
                    Id = oir.Id.ToString(),
                    OrderTerminalRoutingId = oir.OrderTerminalRoutingId.ToString(),
                    NextItemStatus = oir.NextItemStatus
                });

            connection.Execute(updateOrderItemsRoutingSql, queryParameters, transaction);
        }

        /// <summary>
        /// Executed once for each routing. A routing whose Id is not in the table changes nothing
        /// and raises no error.
        /// </summary>
        private static void UpdateOrderTerminalRouting(
            IDbConnection connection,
            IDbTransaction transaction,
            IEnumerable<OrderTerminalRouting> orderTerminalRoutings)
        {
            var updateOrderTerminalRoutingSql = $"\n" +
                                                $"UPDATE \"OrderTerminalRouting\" \n" +
                                                $"SET \n" +
                                                $"    TerminalCode = @TerminalCode, \n" +
                                                $"    NextOrderStatus = @NextOrderStatus,\n" +
                                                $"    ViewMode = @ViewMode\n" +
                                                $"WHERE Id = @Id;";

            var queryParameters = orderTerminalRoutings
                .Select(o => new
                {
                    Id = o.Id.ToString(),
                    o.TerminalCode,
                    o.NextOrderStatus,
                    o.ViewMode
                });

            connection.Execute(updateOrderTerminalRoutingSql, queryParameters, transaction);
        }
        
        /// <summary>
        /// Joins one VALUES tuple per routing with ",\n". For example, two routings give
        /// "VALUES\n(...),\n(...)" as a single statement.
        /// </summary>
        private static void AddManyOrderTerminalRouting(
            IDbConnection connection,
            IDbTransaction transaction,
            IEnumerable<OrderTerminalRouting> orderTerminalRoutings)
        {
            var insertOrderTerminalRoutingSql = $"\n" +
                                                $"INSERT INTO \"OrderTerminalRouting\" \n" +
                                                $"({QueryHelpers<OrderTerminalRouting>.ColumnNames})\n" +
                                                $"VALUES\n" +
                                                $"{string.Join(",\n", orderTerminalRoutings.Select(QueryHelpers<OrderTerminalRouting>.GetColumnValues))}\n";

            connection.Execute(insertOrderTerminalRoutingSql, transaction: transaction);
        }

        /// <summary>
        /// Follows the same pattern for items, so every item of every routing goes into one INSERT
        /// statement.
        /// </summary>
        private static void AddManyOrderItemsRouting(IDbConnection connection, IDbTransaction transaction, OrderItemRouting[] itemsRouting)
        {
            var insertOrderItemsRoutingSql = $"\n" +
                                             $"INSERT INTO \"OrderItemRouting\" \n" +
                                             $"({QueryHelpers<OrderItemRouting>.ColumnNames})\n" +
                                             $"VALUES\n" +
                                             $"{string.Join(",\n", itemsRouting.Select(QueryHelpers<OrderItemRouting>.GetColumnValues))};\n";

            connection.Execute(insertOrderItemsRoutingSql, transaction: transaction);
        }
    }
}
