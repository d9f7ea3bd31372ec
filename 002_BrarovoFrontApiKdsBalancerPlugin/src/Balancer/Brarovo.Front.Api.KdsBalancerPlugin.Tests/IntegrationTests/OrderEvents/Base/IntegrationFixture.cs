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
            DeleteDatabase(DbName);
            return Task.CompletedTask;
        }

        private static PluginSettings CreateSettings()
        {
            return new PluginSettings(
                pageTitle: TestHelper.Fixture.Create<string>(),
                balancingMode: TestHelper.Fixture.Create<BalancingMode>(),
                balancingParameters: TestHelper.Fixture.CreateMany<BalancingParameters>().ToList(),
                infoTerminalCodes: TestHelper.Fixture.Create<string>(),
                notificationSoundSource: TestHelper.Fixture.Create<string>(),
                pageRefreshPeriod: TestHelper.Fixture.Create<int>(),
                isDynamicOrderListVisible: TestHelper.Fixture.Create<bool>(),
                compilePrintTemplates: TestHelper.Fixture.Create<bool>(),
                readyOrdersShowTimeLimitInMinutes: TestHelper.Fixture.Create<int>(),
                readyCookingTime: TestHelper.Fixture.Create<bool>(),
                logLevel: TestHelper.Fixture.Create<LogLevel>(),
                historyClearingDepth: 24,
                cacheClearingSettings: new CacheClearingSettings(0, 0)
            );
        }
    }
}
