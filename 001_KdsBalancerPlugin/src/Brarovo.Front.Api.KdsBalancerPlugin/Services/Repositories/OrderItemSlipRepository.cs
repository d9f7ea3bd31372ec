/*
 * Stores one slip record per kitchen order item and terminal code, holding an item hash and a
 * creation date. Get reads the record with GetData, and Upsert writes it with
 * ActionWithTransaction. Both bind the item id as a string.
 */
using System;

using Dapper;

using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories
{
    public sealed class OrderItemSlipRepository : BaseRepository, IOrderItemSlipRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="OrderItemSlipRepository"/>.
        /// </summary>
        /// <param name="dbContext"> Контекст базы данных. </param>
        /// <param name="logger"> Контроллер логирования плагина. </param>
        public OrderItemSlipRepository(IDbContext dbContext, IPluginLogger logger) : base(dbContext, logger)
        {

        }

        /// <summary>
        /// QueryFirstOrDefault returns null when the item has no slip on this terminal, so callers
        /// must handle a missing record.
        /// </summary>
        public OrderItemSlip Get(Guid kitchenOrderItemId, string terminalCode)
        {
            string getOrderItemSlipSql =
                @"
SELECT *
FROM ""OrderItemSlip"" ois
WHERE ois.OrderItemId = @OrderItemId 
AND ois.TerminalCode = @TerminalCode";

            return GetData(connection => connection.QueryFirstOrDefault<OrderItemSlip>(getOrderItemSlipSql, new 
            {
                OrderItemId = kitchenOrderItemId.ToString(),
                TerminalCode = terminalCode
            }));
        }

        /// <summary>
        /// ON CONFLICT needs a unique constraint on (OrderItemId, TerminalCode). On a match, the
        /// existing row keeps its key and only ItemHash and DateCreated are replaced, so each item
        /// keeps at most one slip per terminal.
        /// </summary>
        public void Upsert(OrderItemSlip printedItemData)
        {
            string upsertOrderItemSlipSql =
                @"
INSERT INTO ""OrderItemSlip""
(OrderItemId,TerminalCode,ItemHash, DateCreated)
VALUES (@OrderItemId, @TerminalCode, @ItemHash, @DateCreated)
ON CONFLICT (OrderItemId,TerminalCode)
DO UPDATE SET ItemHash = excluded.ItemHash,
              DateCreated = excluded.DateCreated;";

            ActionWithTransaction((connection, transaction) =>
            {
                connection.Execute(upsertOrderItemSlipSql, new
                {
                    OrderItemId = printedItemData.OrderItemId.ToString(),
                    TerminalCode = printedItemData.TerminalCode,
                    ItemHash = printedItemData.ItemHash,
                    DateCreated = printedItemData.DateCreated
                }, transaction);
            });
        }
    }
}
