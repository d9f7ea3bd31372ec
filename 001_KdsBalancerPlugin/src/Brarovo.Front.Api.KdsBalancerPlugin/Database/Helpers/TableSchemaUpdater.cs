using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers;

/// <summary>
/// Копит изменения столбцов таблиц и применяет их по порядку; изменение пропускается,
/// если схема на момент его применения уже ему соответствует.
/// </summary>
public sealed class TableSchemaUpdater
{
    private readonly IDbConnection _connection;
    private readonly IDbTransaction _transaction;
    private readonly List<Func<Task>> _changes = new List<Func<Task>>();

    public TableSchemaUpdater(IDbConnection connection, IDbTransaction transaction)
    {
        CheckThat.IsNotNull(connection, nameof(connection));
        CheckThat.IsNotNull(transaction, nameof(transaction));

        _connection = connection;
        _transaction = transaction;
    }

    /// <summary>
    /// Runs only if the column is missing, so repeating the add on an upgraded database is a no-op.
    /// </summary>
    public Task AddColumnAsync(string table, string column, string type) =>
        Enqueue(table, column, false, $"ALTER TABLE \"{table}\" ADD COLUMN \"{column}\" {type}");

    /// <summary>
    /// Runs only if oldName still exists. Queuing a rename of A to B and then an add of A gives a
    /// table with B and a new A.
    /// </summary>
    public Task RenameColumnAsync(string table, string oldName, string newName) =>
        Enqueue(table, oldName, true, $"ALTER TABLE \"{table}\" RENAME COLUMN \"{oldName}\" TO \"{newName}\"");

    public Task DropColumnAsync(string table, string column) =>
        Enqueue(table, column, true, $"ALTER TABLE \"{table}\" DROP COLUMN \"{column}\"");

    /// <summary>
    /// If a change throws, the remaining changes are not run, the queue is kept, and the enclosing
    /// transaction decides what is undone.
    /// </summary>
    public async Task ApplyAsync()
    {
        foreach (Func<Task> change in _changes)
        {
            await change();
        }

        _changes.Clear();
    }

    private Task Enqueue(string table, string column, bool columnMustExist, string sql)
    {
        _changes.Add(async () =>
        {
            IEnumerable<TableColumnInfo> columns = await _connection.QueryAsync<TableColumnInfo>(
                $"PRAGMA table_info(\"{table}\");", transaction: _transaction);

            // Column names are compared without regard to case. The SQL runs when the column's
            // presence equals columnMustExist: absent for an add, present for a rename or a drop.
            if (columns.Any(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase)) == columnMustExist)
            {
                await _connection.ExecuteAsync(sql, transaction: _transaction);
            }
        });

        return Task.CompletedTask;
    }
}
