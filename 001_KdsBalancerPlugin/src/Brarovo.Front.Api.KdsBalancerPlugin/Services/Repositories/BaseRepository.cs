/*
 * Base for repositories that run Dapper statements on a connection opened from IDbContext for each
 * call and disposed when the call ends. ActionWithTransaction wraps a write in a transaction: it
 * commits if the delegate returns normally, and on any exception it rolls back, logs and rethrows.
 * GetData runs a read with no transaction and logs and rethrows failures the same way.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;
using System;
using System.Data;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.TypeHandlers;
using Dapper;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories
{
    public abstract class BaseRepository
    {
        private readonly IDbContext _dbContext;
        private readonly IPluginLogger _logger;

        protected BaseRepository(IDbContext dbContext, IPluginLogger logger)
        {
            CheckThat.IsNotNull(dbContext, nameof(dbContext));
            CheckThat.IsNotNull(logger, nameof(logger));

            _dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// The delegate must pass the given transaction to each command it runs. Commit is reached
        /// only if the delegate returns without throwing.
        /// </summary>
        protected void ActionWithTransaction(Action<IDbConnection, IDbTransaction> action)
        {
            using (var connection = _dbContext.CreateConnection())
            {
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        action(connection, transaction);

                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // If Rollback itself throws, that exception replaces the original one and
                        // the log line below is not written.
                        transaction.Rollback();
                        _logger.Error(e, "Database error when trying to update or add a record. " + e.Message);
                        throw;
                    }
                }
            }
        }

        protected TData GetData<TData>(Func<IDbConnection, TData> func)
        {
            // Registers the handlers in Dapper's process-wide SqlMapper before every read. They
            // therefore affect all Dapper mapping for Guid and DateTime, and a repeat registration
            // replaces the earlier handler for that type.
            SqlMapper.AddTypeHandler(new GuidTypeHandler());
            SqlMapper.AddTypeHandler(new DateTimeTypeHandler());

            using (var connection = _dbContext.CreateConnection())
            {
                try
                {
                    return func(connection);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Database error when trying to get a record. " + e.Message);
                    throw;
                }
            }
        }
    }
}
