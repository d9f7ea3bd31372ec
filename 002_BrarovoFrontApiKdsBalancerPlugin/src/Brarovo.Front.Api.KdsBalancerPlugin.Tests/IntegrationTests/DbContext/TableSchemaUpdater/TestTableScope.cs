/*
 * Creates a uniquely named table in a file SQLite database inside an open transaction for one
 * test. Dispose rolls back, closes the connection and deletes the file.
 */
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.DbContext.TableSchemaUpdater;

public sealed class TestTableScope : IDisposable
{
    private const string DbName = "SchemaUpdaterTests.db";

    public string TableName { get; }
    
    public IDbConnection Connection { get; }
    
    public IDbTransaction Transaction { get; }

    public TestTableScope(string columnsDefinition)
    {
        Connection = new SqliteConnection(DatabaseHelper.GetDbConnectionString(DbName));
        Connection.Open();
        
        Transaction = Connection.BeginTransaction();
        
        // The "N" format gives 32 hex digits without hyphens, which keeps the name a plain
        // identifier.
        TableName = $"TestTable_{Guid.NewGuid():N}";
        Connection.Execute($"CREATE TABLE IF NOT EXISTS {TableName} ({columnsDefinition})", Transaction);
    }

    public void Dispose()
    {
        Transaction.Rollback();
        Connection.Close();
        
        DatabaseHelper.DeleteDatabase(DbName);
    }
}
