/*
 * Provides the shared database for the integration tests. The constructor builds a DbContext from
 * the connection string for a fixed file name, a mocked plugin logger and mostly random plugin
 * settings. xUnit then calls InitializeAsync to create the schema before the collection's tests
 * run, and DisposeAsync deletes the database once they finish. Because the file name is constant,
 * every test that uses this fixture reads and writes the same database.
 */
using AutoFixture;
using Microsoft.Extensions.Logging;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Database;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.DbContext.DatabaseHelper;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.OrderEvents.Base
{
    public sealed class IntegrationFixture : IAsyncLifetime
    {
        private const string DbName = "IntegrationTests.db";

        public IDbContext DbContext { get; }

        /// <summary>
        /// Public so tests can set up or verify calls on the logger instance that the context was
        /// given.
        /// </summary>
        public readonly Mock<IPluginLogger> LoggerMock = new();

        public IntegrationFixture()
        {
            var settings = CreateSettings();
            DbContext = new Database.DbContext(GetDbConnectionString(DbName), LoggerMock.Object, settings);
        }

        public async Task InitializeAsync()
        {
            await DbContext.InitSchemaAsync();
        }

        public Task DisposeAsync()
        {
            // Deletion is synchronous, so a completed task is returned once the file is gone.
            DeleteDatabase(DbName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Most values are random AutoFixture output; only the literal 24 and the
        /// CacheClearingSettings built from zeros are fixed.
        /// </summary>
        private static PluginSettings CreateSettings()
        {
            return new PluginSettings(
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<BalancingMode>(),
                TestHelper.Fixture.CreateMany<BalancingParameters>().ToList(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<int>(),
                TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<int>(),
                TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<LogLevel>(),
                24,
                new CacheClearingSettings(0, 0)
            );
        }
    }
}
