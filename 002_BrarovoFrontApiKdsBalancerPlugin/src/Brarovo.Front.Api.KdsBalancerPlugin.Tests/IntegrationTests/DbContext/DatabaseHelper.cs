/*
 * Builds SQLite connection strings for a database file in the application's base directory, and
 * deletes that file later. Both methods resolve the name against AppContext.BaseDirectory, so
 * callers must pass the same name to each for the delete to find the file.
 */
using System;
using Microsoft.Data.Sqlite;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.DbContext
{
    public static class DatabaseHelper
    {
        public static void DeleteDatabase(string dbName)
        {
            // Pooling is enabled in the connection string, so pooled connections are cleared
            // first; an idle pooled handle could otherwise keep the file open while it is deleted.
            SqliteConnection.ClearAllPools();
            var dbPath = System.IO.Path.Combine(AppContext.BaseDirectory, dbName);

            if (System.IO.File.Exists(dbPath))
            {
                System.IO.File.Delete(dbPath);
            }
            else
            {
                // A missing file is treated as an error rather than ignored, so callers that
                // tolerate it must catch this.
                throw new Exception("Database not found");
            }
        }

        public static string GetDbConnectionString(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentException("Database name is null or empty", nameof(dbName));
            }

            var builder = new SqliteConnectionStringBuilder()
            {
                DataSource = System.IO.Path.Combine(AppContext.BaseDirectory, dbName),
                Mode = SqliteOpenMode.ReadWriteCreate,
                Cache = SqliteCacheMode.Private,
                ForeignKeys = true,
                Pooling = true
            };

            return builder.ToString();
        }
    }
}
