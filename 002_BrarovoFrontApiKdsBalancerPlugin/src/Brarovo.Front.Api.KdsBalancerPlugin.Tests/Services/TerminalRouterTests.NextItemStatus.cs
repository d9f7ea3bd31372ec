/*
 * Checks how TerminalRouter.Route sets NextItemStatus for one order item routed to one terminal.
 * The outcome depends on the BumpToStatusCode of the main-items predicate whose
 * ProductionPlaceCode equals the item's CookingPlaceId. Each test builds an empty plugin
 * configuration, adds a single terminal, then builds order, queue, event and bump contexts and
 * calls Route. It reads the item's routing from the first terminal routing in Item5 of the
 * returned tuple. The private helpers at the end fill those contexts with AutoFixture values and
 * point the mocked configuration manager at the test's configuration before the router is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using FluentAssertions.Execution;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Xunit;
using OrderStatus = Brarovo.Front.Api.Data.Orders.OrderStatus;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed partial class TerminalRouterTests
    {
        /// <summary>
        /// With no item-level bump code, the routed item is expected to carry no next status, even
        /// though the order predicate has a code.
        /// </summary>
        [Fact]
        public void Route_NoBumpToStatusCodeForItem_ReturnNullNextStatusForItem()
        {
            // Default processing status, quantity one and all four flags false; the assertions use
            // only the item's Id and CookingPlaceId.
            var orderItem = new KitchenOrderItem(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid?>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderItemProcessingStatus),
                TestHelper.Fixture.Create<Guid>(),
                decimal.One,
                false,
                false,
                false,
                false);

            // Starts from empty configuration data, so the terminal added below is the only one in
            // config.Terminals.
            var config = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // The order-level code is the same in all three tests, so the item-level predicate is
            // the only input that differs between them.
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.MainItemsPredicates = new List<MainItemsPredicate>
            {
                new MainItemsPredicate
                {
                    // Binding the predicate's production place to the item's cooking place is what
                    // ties this predicate to the item.
                    ProductionPlaceCode = orderItem.CookingPlaceId,
                    BumpToStatusCode = null
                }
            };
            // Both flags are set the same way in every test here, keeping the terminal setup
            // constant across cases.
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            // Mutates the same config instance that SetupTerminalRouter later hands to the
            // configuration manager mock.
            config.Terminals.Add(terminal);

            // Builds two active queues with codes 2 and 4 that share one queue type, type code and
            // group code.
            var queueContext = CreateQueueContext(2, 4);
            // The order is New and Cooking, lists one random Guid, contains just the item built
            // above and passes null as its last argument.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                OrderStatus.New,
                KitchenOrderState.Cooking,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new[] { orderItem },
                null);

            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            var terminalRouter = SetupTerminalRouter(config);

            // Route returns a tuple; these tests inspect only Item5, the terminals routing result.
            var routingContext = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            // AssertionScope collects failed Should() checks and reports them together when the
            // scope is disposed.
            using (new AssertionScope())
            {
                // First() throws if no terminal routing was produced; FirstOrDefault yields null
                // when the item is missing, which the NotBeNull check then reports.
                var routedOrderItem = routingContext.Item5.TerminalsRouting
                    .First()
                    .OrderItemsRouting
                    .FirstOrDefault(i => i.ItemId == orderItem.Id);

                routedOrderItem.Should().NotBeNull();
                routedOrderItem.NextItemStatus.Should().BeNull();
            }
        }

        /// <summary>
        /// A random AutoFixture string stands for an unrecognised code and must also give a null
        /// next status.
        /// </summary>
        [Fact]
        public void Route_NotValidBumpToStatusCodeForItem_ReturnNullNextStatusForItem()
        {
            var orderItem = new KitchenOrderItem(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid?>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderItemProcessingStatus),
                TestHelper.Fixture.Create<Guid>(),
                decimal.One,
                false,
                false,
                false,
                false);

            var config = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.MainItemsPredicates = new List<MainItemsPredicate>
            {
                new MainItemsPredicate
                {
                    // Unlike the previous test, the predicate has a code here, but a random one.
                    ProductionPlaceCode = orderItem.CookingPlaceId,
                    BumpToStatusCode = TestHelper.Fixture.Create<string>()
                }
            };
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            config.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                OrderStatus.New,
                KitchenOrderState.Cooking,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new[] { orderItem },
                null);

            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            var terminalRouter = SetupTerminalRouter(config);

            var routingContext = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            using (new AssertionScope())
            {
                var routedOrderItem = routingContext.Item5.TerminalsRouting
                    .First()
                    .OrderItemsRouting
                    .FirstOrDefault(i => i.ItemId == orderItem.Id);

                routedOrderItem.Should().NotBeNull();
                routedOrderItem.NextItemStatus.Should().BeNull();
            }
        }

        /// <summary>
        /// The only case expected to yield a non-null next status: a known bump code on the item
        /// predicate.
        /// </summary>
        [Fact]
        public void Route_HasValidBumpToStatusCodeForItem_ReturnValidNextStatusForItem()
        {
            // The same literal is passed to the predicate and to the expected-value calculation,
            // so the two stay in step.
            var bumpCode = "READY_FOR_COOKING";
            var orderItem = new KitchenOrderItem(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid?>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderItemProcessingStatus),
                TestHelper.Fixture.Create<Guid>(),
                decimal.One,
                false,
                false,
                false,
                false);

            var config = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.MainItemsPredicates = new List<MainItemsPredicate>
            {
                new MainItemsPredicate
                {
                    ProductionPlaceCode = orderItem.CookingPlaceId,
                    BumpToStatusCode = bumpCode
                }
            };
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            config.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                OrderStatus.New,
                KitchenOrderState.Cooking,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new[] { orderItem },
                null);

            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            var terminalRouter = SetupTerminalRouter(config);

            var routingContext = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            using (new AssertionScope())
            {
                var routedOrderItem = routingContext.Item5.TerminalsRouting
                    .First()
                    .OrderItemsRouting
                    .FirstOrDefault(i => i.ItemId == orderItem.Id);

                routedOrderItem.Should().NotBeNull();
                // The expected value comes from KitchenStatusHelper's own mapping of the code
                // rather than a hard-coded status, so the test follows that mapping.
                routedOrderItem.NextItemStatus.Should().Be(KitchenStatusHelper.GetPreparationItemStatusCode(bumpCode));
            }
        }

        /// <summary>
        /// Passing no config gives an empty configuration. Otherwise the mock returns exactly the
        /// given instance on each GetConfiguration call.
        /// </summary>
        private TerminalRouter SetupTerminalRouter(PluginConfiguration config = null)
        {
            config ??= PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData());
            // The setup must be in place before the router is built, since the router receives the
            // mock object as its configuration source.
            _configurationManagerMock
                .Setup(m => m.GetConfiguration())
                .Returns(config);

            // Log, repository and plugin-context dependencies are the fixture's mocks;
            // TimeProvider.System supplies the real clock.
            return new TerminalRouter(
                _logMock.Object,
                _routingRepositoryMock.Object,
                _pluginContextServiceMock.Object,
                TimeProvider.System,
                _configurationManagerMock.Object);
        }

        /// <summary>
        /// Each code becomes one QueueByQueueType. For example, (2, 4) yields two entries whose
        /// queues differ only in code, id and name.
        /// </summary>
        private static QueueContext CreateQueueContext(params int[] queueCodes)
        {
            // Generated once outside the Select, so every queue shares the same type name, type
            // code and group code.
            var queueType = TestHelper.Fixture.Create<string>();
            var queueTypeCode = TestHelper.Fixture.Create<int>();
            var queueGroupCode = TestHelper.Fixture.Create<int>();

            // Each queue is active, has random Id, Name and TypeId strings, and has an empty
            // RestrictedProductionPlaces list.
            var queueByQueueTypes = queueCodes.Select(qCode => new QueueByQueueType(
                queueType,
                new Models.Balancer.QueueData(
                    new Queue
                    {
                        Code = qCode,
                        Id = TestHelper.Fixture.Create<string>(),
                        IsActive = true,
                        Name = TestHelper.Fixture.Create<string>(),
                        RestrictedProductionPlaces = new List<Guid>(),
                        TypeId = TestHelper.Fixture.Create<string>()
                    }, queueGroupCode), queueTypeCode))
                .ToArray();

            // Wraps the array built above in the QueueContext passed to Route.
            var queueContext = new QueueContext(queueByQueueTypes);

            return queueContext;
        }

        /// <summary>
        /// Bump context with a random Guid, false for the flag and a random string as the third
        /// argument.
        /// </summary>
        private static BumpContext CreateBumpContext()
            => new(TestHelper.Fixture.Create<Guid>(), false,
                TestHelper.Fixture.Create<string>());

        /// <summary>
        /// Differs from CreateBumpContext only in passing null as the third argument.
        /// </summary>
        private static BumpContext CreateAutoBumpContext()
            => new(TestHelper.Fixture.Create<Guid>(), false, null);

        /// <summary>
        /// Event context built from a random Guid and a kitchen order from ModelsHelper, with null
        /// as the third argument.
        /// </summary>
        private static EventContext CreateEventContext()
            => new(
                TestHelper.Fixture.Create<Guid>(),
                ModelsHelper.CreateKitchenOrder(),
                null);

        /// <summary>
        /// Builds an order context like the ones written inline above, but with an empty Guid array
        /// and one item from CreateDefaulOrderItem.
        /// </summary>
        private static OrderContext CreateDefaultOrderContext()
        {
            // Argument order matches the inline OrderContext constructions, with New status,
            // Cooking state and a null last argument.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                OrderStatus.New,
                KitchenOrderState.Cooking,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new[]
                {
                    CreateDefaulOrderItem()
                },
                null);

            return orderContext;
        }
    }
}
