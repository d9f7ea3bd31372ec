/*
 * Owns the plugin's SQLite database. It opens connections, creates the tables when they are
 * missing, and deletes rows whose DateCreated is older than the configured history depth.
 * CreateConnection returns an already opened connection that the caller must dispose;
 * InitSchemaAsync and ClearOldData both use it inside using blocks. Dates are compared as text
 * written by DateTimeTypeHandler.Format, so stored DateCreated values must be written in that same
 * format for the cut-off comparison to hold.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.TypeHandlers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database;

/// <summary>
/// Контекст базы данных SQLite плагина.
/// </summary>
public sealed class DbContext : IDbContext
{
    /// <summary>
    /// CREATE TABLE IF NOT EXISTS makes the script safe to run on every start; it never changes
    /// tables that already exist. Column names match the entity property names that QueryHelpers
    /// emits. OrderItemRouting uses a composite key, so the same item can appear under several
    /// terminal routings.
    /// </summary>
    private const string CreateSchemaSql = @"
CREATE TABLE IF NOT EXISTS ""Order"" (
    Id TEXT PRIMARY KEY,
    OrderNumber INTEGER,
    OrderStatus INTEGER,
    State INTEGER,
    SkipCar INTEGER,
    DateCreated TEXT
);
CREATE TABLE IF NOT EXISTS ""OrderItem"" (
    Id TEXT PRIMARY KEY,
    OrderId TEXT REFERENCES ""Order"" (Id) ON DELETE CASCADE,
    ProductId TEXT,
    ProductQuantity REAL,
    Name TEXT,
    ProcessingStatus INTEGER,
    IsDeleted INTEGER,
    IsSeparate INTEGER,
    DateCreated TEXT
);
CREATE TABLE IF NOT EXISTS ""OrderHistory"" (
    Id TEXT PRIMARY KEY,
    OrderId TEXT,
    TerminalCode TEXT,
    State INTEGER,
    Date TEXT,
    DateCreated TEXT
);
CREATE TABLE IF NOT EXISTS ""OrderItemHistory"" (
    Id TEXT PRIMARY KEY,
    OrderId TEXT,
    ItemId TEXT,
    TerminalCode TEXT,
    State INTEGER,
    Date TEXT,
    DateCreated TEXT
);
CREATE TABLE IF NOT EXISTS ""OrderTerminalRouting"" (
    Id TEXT PRIMARY KEY,
    OrderId TEXT,
    TerminalCode TEXT,
    NextOrderStatus INTEGER NULL,
    ViewMode TEXT,
    DateCreated TEXT
);
CREATE TABLE IF NOT EXISTS ""OrderItemRouting"" (
    Id TEXT,
    OrderTerminalRoutingId TEXT REFERENCES ""OrderTerminalRouting"" (Id) ON DELETE CASCADE,
    NextItemStatus INTEGER NULL,
    DateCreated TEXT,
    PRIMARY KEY (Id, OrderTerminalRoutingId)
);
CREATE TABLE IF NOT EXISTS ""OrderItemSlip"" (
    OrderItemId TEXT,
    TerminalCode TEXT,
    ItemHash TEXT,
    DateCreated TEXT,
    PRIMARY KEY (OrderItemId, TerminalCode)
);
CREATE TABLE IF NOT EXISTS ""BalanceResult"" (
    KitchenOrderId TEXT PRIMARY KEY,
    BalanceResultJson TEXT,
    DateCreated TEXT
);";

    /// <summary>
    /// Each table that references another is listed before it, matching the REFERENCES clauses in
    /// the schema: OrderItem before Order, and OrderItemRouting before OrderTerminalRouting.
    /// </summary>
    private static readonly string[] TablesChildrenFirst =
    {
        "OrderItem", "Order", "OrderItemRouting", "OrderTerminalRouting",
        "OrderItemHistory", "OrderHistory", "OrderItemSlip", "BalanceResult"
    };

    private readonly string _connectionString;
    private readonly IPluginLogger _logger;
    private readonly PluginSettings _settings;

    public DbContext(string connectionString, IPluginLogger logger, PluginSettings settings)
    {
        CheckThat.IsNotNull(connectionString, nameof(connectionString));
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(settings, nameof(settings));

        _connectionString = connectionString;
        _logger = logger;
        _settings = settings;
    }

    /// <summary>
    /// The connection is returned open, and the caller owns and disposes it.
    /// </summary>
    public IDbConnection CreateConnection()
    {
        var connection = new SqliteConnection(_connectionString);
        connection.Open();
        return connection;
    }

    public async Task InitSchemaAsync()
    {
        using (IDbConnection connection = CreateConnection())
        {
            await connection.ExecuteAsync(CreateSchemaSql);
        }
    }

    public async Task ClearOldData()
    {
        // HistoryClearingDepth is in hours. With a depth of 24 and a current UTC time of 12:00,
        // the cut-off is 12:00 UTC the day before.
        string cutOff = DateTime.UtcNow.AddHours(-_settings.HistoryClearingDepth)
            .ToString(DateTimeTypeHandler.Format, CultureInfo.InvariantCulture);
        int deleted = 0;

        using (IDbConnection connection = CreateConnection())
        using (IDbTransaction transaction = connection.BeginTransaction())
        {
            foreach (string table in TablesChildrenFirst)
            {
                // julianday turns both text timestamps into numbers, so the comparison is by
                // instant and not by string order. Every table is filtered by its own DateCreated,
                // and the deleted row counts are summed for the log.
                deleted += await connection.ExecuteAsync(
                    $"DELETE FROM \"{table}\" WHERE julianday(DateCreated) < julianday(@CutOff);",
                    new { CutOff = cutOff }, transaction);
            }

            // All deletes commit together. If any statement throws, the transaction is disposed
            // without Commit and no table is cleared.
            transaction.Commit();
        }

        _logger.Information($"Old data cleared from the database: {deleted} rows.");
    }
}
