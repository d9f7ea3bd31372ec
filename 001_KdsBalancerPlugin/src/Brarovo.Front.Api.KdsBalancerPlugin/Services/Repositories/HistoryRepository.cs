/*
 * Reads and writes change records for orders and their items in the OrderHistory and
 * OrderItemHistory tables, using Dapper for the SQL and the mapping. Reads pass a connection
 * callback to GetData. Writes pass a callback to ActionWithTransaction, which supplies a
 * connection and a transaction; both helpers come from BaseRepository. Inserts build their column
 * list and VALUES text from the QueryHelpers aliases for each entity, so they pass no parameter
 * object. Reads bind the order id in its string form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Dapper;

using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using OrderHistoryQueryHelpers = Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers.QueryHelpers <
                     Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities.OrderHistory
                     >;
using OrderItemHistoryQueryHelpers = Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers.QueryHelpers <
                              Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities.OrderItemHistory
                              >;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories
{
    internal sealed class HistoryRepository : BaseRepository, IHistoryRepository
    {
        public HistoryRepository(IDbContext dbContext, IPluginLogger logger) : base(dbContext, logger)
        {

        }

        #region Публичные методы

        /// <summary>
        /// Returns every history row for the order, in no guaranteed order, or an empty array when
        /// there are none. The id is bound as text, so a row matches only if its OrderId is stored
        /// in the same Guid string format.
        /// </summary>
        public OrderHistory[] GetOrderHistory(Guid orderId)
        {
            string getOrdersHistorySql =
                @"
SELECT *
FROM ""OrderHistory"" oh
WHERE oh.OrderId = @OrderId;
";

            return GetData(connection => connection.Query<OrderHistory>(getOrdersHistorySql, new
            {
                OrderId = orderId.ToString()
            }).ToArray());
        }

        public OrderItemHistory[] GetOrderItemsHistory(Guid orderId)
        {
            string getOrderItemsHistorySql =
                @"
SELECT *
FROM ""OrderItemHistory"" oih
WHERE oih.OrderId = @OrderId;
";

            return GetData(connection => connection.Query<OrderItemHistory>(getOrderItemsHistorySql, new
            {
                OrderId = orderId.ToString()
            }).ToArray());
        }

        /// <summary>
        /// Inserts exactly one row, with the values written into the SQL text by GetColumnValues.
        /// The statement runs on the transaction that ActionWithTransaction passes to the callback.
        /// </summary>
        public void Add(OrderHistory orderChangeRecord)
        {
            string insertOrderHistorySql =
                @"
INSERT INTO ""OrderHistory""
(" + OrderHistoryQueryHelpers.ColumnNames + @")
VALUES
" + OrderHistoryQueryHelpers.GetColumnValues(orderChangeRecord) + @"
";

            ActionWithTransaction((connection, transaction) =>
            {
                connection.Execute(insertOrderHistorySql, transaction: transaction);
            });
        }

        public void AddMany(IEnumerable<OrderItemHistory> orderItemChangeRecords)
        {
            // An empty VALUES list would make the INSERT invalid, so an empty input returns
            // without touching the database.
            if (!orderItemChangeRecords.Any())
            {
                return;
            }

            // All records go into one multi-row INSERT, joining each record's value tuple with a
            // comma and newline; two records give "(…),\n(…)".
            string insertOrderItemsHistorySql =
                @"
INSERT INTO ""OrderItemHistory"" 
(" + OrderItemHistoryQueryHelpers.ColumnNames + @")
VALUES
" + string.Join(",\n", orderItemChangeRecords.Select(OrderItemHistoryQueryHelpers.GetColumnValues)) + @"
";

            ActionWithTransaction((connection, transaction) =>
            {
                connection.Execute(insertOrderItemsHistorySql, transaction: transaction);
            });
        }

        #endregion

        #region Методы реализации интерфейса IHistoryRepository

        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through
        /// IHistoryRepository. ROW_NUMBER keeps the newest record of each order on the terminal,
        /// and LIMIT then keeps the most recent ordersCount orders. For example, order A has
        /// records at 10:00 and 10:05, order B has one at 10:03, and ordersCount is 1: the result
        /// is A's 10:05 record.
        /// </summary>
        OrderHistory[] IHistoryRepository.GetTerminalLastOrdersData(string terminalCode, int ordersCount)
        {
            string getOrdersHistoryDataSql =
                @"
SELECT *
FROM (
    SELECT *,
           ROW_NUMBER() OVER (PARTITION BY OrderId ORDER BY Date DESC) AS rn
    FROM ""OrderHistory""
    WHERE TerminalCode = @TerminalCode
) oh
WHERE oh.rn = 1
ORDER BY oh.Date DESC
LIMIT @OrdersCount;
";

            return GetData(connection => connection.Query<OrderHistory>(getOrdersHistoryDataSql, new
            {
                TerminalCode = terminalCode,
                OrdersCount = ordersCount
            }).ToArray());
        }

        #endregion
    }
}
