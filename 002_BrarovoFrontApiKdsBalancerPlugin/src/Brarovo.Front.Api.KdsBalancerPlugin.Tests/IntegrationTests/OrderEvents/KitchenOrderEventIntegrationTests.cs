/*
 * Integration tests that push a kitchen order Inserted event through the order event manager and
 * then read the results back from repositories. Each test calls SetupCloudApiClient, loads
 * BaseTestConfig.json and initializes configuration under a 10-second token. It then places an
 * order, a kitchen order and tag groups on the plugin context mock and registers the Razor engine
 * and print templates. Enqueue is followed by a fixed 5-second wait instead of awaiting
 * completion. The first test checks that routing rows were stored. The second then bumps the order
 * and checks the history tables.
 */
using FluentAssertions;
using FluentAssertions.Execution;
using Microsoft.Extensions.Logging;
using Moq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.OrderEvents.Base;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using Brarovo.Front.Api.V9Preview3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.OrderEvents
{
    /// <summary>
    /// Joins the shared collection, so these tests reuse the IntegrationFixture database and do not
    /// run in parallel with other classes in that collection.
    /// </summary>
    [Collection("Integration collection")]
    public sealed class KitchenOrderEventIntegrationTests : IntegrationTestBase
    {
        public KitchenOrderEventIntegrationTests(IntegrationFixture integrationFixture)
            : base(integrationFixture)
        {
        }

        [Fact]
        public async Task KitchenOrderEventRecieved_EnsureRouted()
        {
            SetupCloudApiClient();
            LoadConfigFile("BaseTestConfig.json");

            var configurationManager = GetService<IConfigurationManager>();
            using (var initializationCts = new CancellationTokenSource())
            {
                // The token is cancelled after 10 seconds, which limits the wait on
                // InitializeConfiguration; the source is disposed when the using block ends.
                initializationCts.CancelAfter(TimeSpan.FromSeconds(10));
                configurationManager.InitializeConfiguration(initializationCts.Token);
            }

            var pluginConfig = GetService<PluginConfiguration>();

            var terminalId = Guid.Parse("bbbef4dc-5a02-7ea3-81d3-826f4e8bb3e0");
            var order = IntegrationDataGenerator.Order1();
            var kitchenOrder = IntegrationDataGenerator.KitchenOrder2(order);

            // The mock is fetched from the same service provider, so setting these properties
            // before enqueuing makes them visible when the event is handled.
            var pluginContextMock = GetService<Mocks.PluginContextServiceMock>();
            pluginContextMock.Order = order;
            pluginContextMock.KitchenOrder = kitchenOrder;
            pluginContextMock.ProductTagGroups = new List<IProductTagGroup>
            {
                IntegrationDataGenerator.SgTag,
                IntegrationDataGenerator.PsgTag,
            };

            RegisterRazorEngine();
            AddPrintTemplates();

            // The Inserted event carries the same kitchenOrder whose Id is used for the routing
            // lookup below.
            var entityChangedEventArgs = new EntityChangedEventArgs<IKitchenOrder>(
                kitchenOrder,
                EntityEventType.Inserted
            );
            var eventManger = GetService<IOrderEventManager>();
            eventManger.Enqueue(entityChangedEventArgs);
            // The fixed wait gives the queued event time to be processed; if processing takes
            // longer than 5 seconds, the lookup below can find no routings and the test fails.
            await Task.Delay(TimeSpan.FromSeconds(5));
            var repository = GetService<IRoutingRepository>();

            // Routings are queried by kitchen order id; a non-empty result shows that handling the
            // event stored at least one routing for it.
            var routings = repository.GetWithItemsRouting(kitchenOrder.Id);
            routings.Should().NotBeEmpty();
        }

        [Fact]
        public async Task KitchenOrderEventRecieved_BumpOrder_EnsureBumped()
        {
            SetupCloudApiClient();
            LoadConfigFile("BaseTestConfig.json");

            var configurationManager = GetService<IConfigurationManager>();
            using (var initializationCts = new CancellationTokenSource())
            {
                initializationCts.CancelAfter(TimeSpan.FromSeconds(10));
                configurationManager.InitializeConfiguration(initializationCts.Token);
            }

            var pluginConfig = GetService<PluginConfiguration>();

            var terminalId = Guid.Parse("bbbef4dc-5a02-7ea3-81d3-826f4e8bb3e0");
            var order = IntegrationDataGenerator.Order1();
            var kitchenOrder = IntegrationDataGenerator.KitchenOrder2(order);

            var pluginContextMock = GetService<Mocks.PluginContextServiceMock>();
            pluginContextMock.Order = order;
            pluginContextMock.KitchenOrder = kitchenOrder;
            pluginContextMock.ProductTagGroups = new List<IProductTagGroup>
            {
                IntegrationDataGenerator.SgTag,
                IntegrationDataGenerator.PsgTag,
            };

            RegisterRazorEngine();
            AddPrintTemplates();

            var entityChangedEventArgs = new EntityChangedEventArgs<IKitchenOrder>(
                kitchenOrder,
                EntityEventType.Inserted
            );
            var eventManger = GetService<IOrderEventManager>();
            eventManger.Enqueue(entityChangedEventArgs);
            await Task.Delay(TimeSpan.FromSeconds(5));

            // The bump runs only after the routing wait, so the order has been processed before
            // terminal KVS06 bumps it.
            var bumpService = GetService<IBumpService>();
            bumpService.ProcessRequest(
                new BumpRequest { OrderId = kitchenOrder.Id, TerminalCode = "KVS06" }
            );
            // A second fixed wait lets the bump be handled before the history tables are read.
            await Task.Delay(TimeSpan.FromSeconds(5));

            var historyRepository = GetService<IHistoryRepository>();
            var history = historyRepository.GetOrderHistory(kitchenOrder.Id);
            var historyItems = historyRepository.GetOrderItemsHistory(kitchenOrder.Id);

            // AssertionScope gathers all three assertion failures and reports them together
            // instead of stopping at the first.
            using (new AssertionScope())
            {
                history.Should().NotBeEmpty();
                // The first order history entry is expected to have an empty TerminalCode, even
                // though the bump request named KVS06.
                history.First().TerminalCode.Should().BeEmpty();
                historyItems.Should().NotBeEmpty();
            }
        }
    }
}
