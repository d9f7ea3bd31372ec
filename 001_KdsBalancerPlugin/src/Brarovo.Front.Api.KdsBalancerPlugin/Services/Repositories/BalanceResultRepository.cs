/*
 * Stores and reads balance results in the "BalanceResult" table, one row per kitchen order id,
 * using Dapper through the BaseRepository helpers. AddOrUpdate runs its upsert inside a
 * transaction, and Get reads on a plain connection.
 */
using Dapper;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories
{
    internal sealed class BalanceResultRepository : BaseRepository, IBalanceResultRepository
    {
        public BalanceResultRepository(IDbContext dbContext, IPluginLogger logger) : base(dbContext, logger)
        {
        }

        public void AddOrUpdate(BalanceResult balanceResult)
        {
            // The ON CONFLICT target needs a unique constraint or index on KitchenOrderId. On a
            // repeat write only BalanceResultJson is replaced, so DateCreated keeps the value from
            // the first insert.
            const string addStatement = @"
INSERT INTO ""BalanceResult""
(KitchenOrderId, BalanceResultJson, DateCreated)
VALUES
(@KitchenOrderId, @BalanceResultJson, @DateCreated)
ON CONFLICT (KitchenOrderId) DO UPDATE 
SET BalanceResultJson = excluded.BalanceResultJson
;";

            ActionWithTransaction((connection, transaction) =>
                connection.Execute(addStatement, new
                {
                    balanceResult.KitchenOrderId,
                    balanceResult.BalanceResultJson,
                    balanceResult.DateCreated
                }, transaction));
        }

        public BalanceResult Get(Guid kitchenOrderId)
        {
            const string getStatement = @"
SELECT *
FROM ""BalanceResult"" br
WHERE
br.KitchenOrderId = @KitchenOrderId
";

            // QueryFirstOrDefault returns null when no row matches the id. SELECT * is mapped onto
            // BalanceResult properties by column name.
            return GetData(connection =>
                connection.QueryFirstOrDefault<BalanceResult>(getStatement, new { KitchenOrderId = kitchenOrderId }));
        }
    }
}
