/*
 * Tests how the terminal router applies a terminal's order-level restrictions: order types, queue
 * codes and source codes. Each test builds one terminal with an empty item predicate list and
 * ShowEmptyOrders enabled, sets one restriction list, routes one pending order with a single
 * default item, and checks whether the terminal routing list in the fifth tuple element is empty.
 * Paired negative and positive tests use the same setup, so a non-empty positive result shows that
 * only the restriction being tested decides the negative outcome. Contexts and the router come
 * from helpers defined elsewhere in the partial TerminalRouterTests class.
 */
using AutoFixture;
using FluentAssertions;
using Microsoft.Extensions.Logging.Abstractions;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using System;
using Xunit;
using MainItemsPredicate = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config.MainItemsPredicate;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed partial class TerminalRouterTests
    {
        /// <summary>
        /// The terminal allows one freshly generated order type, and the order gets a different
        /// generated Guid. AutoFixture Guids are new random values, so the two effectively never
        /// match and routing is expected to be empty.
        /// </summary>
        [Fact]
        public void Route_OrderTypesRestriction_OrderHasNotSuitalbeType_ReturnsEmptyResult()
        {
            //Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData()
            );

            // Every test starts from an empty terminal and sets only what it needs, so a single
            // restriction is under test each time.
            var terminal = ModelsHelper.CreateEmptyTerminal();

            terminal.OrdersPredicate = CreateOrderPredicate();
            // An empty item predicate list plus ShowEmptyOrders set to true is the baseline shared
            // with the positive tests. Since those tests route successfully with the same
            // baseline, the baseline does not block routing on its own.
            terminal.MainItemsPredicates = new System.Collections.Generic.List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;

            // This one-element list is the only difference from the baseline. The order's tenth
            // constructor argument is generated separately, so it is not in this list.
            terminal.OrdersPredicate.ShowOrderTypes = new System.Collections.Generic.List<Guid>()
            {
                TestHelper.Fixture.Create<Guid>()
            };

            // The terminal is added before the router is created from this configuration, so
            // SetupTerminalRouter receives a configuration that already holds it.
            pluginConfiguration.Terminals.Add(terminal);

            // Queue codes 2 and 4 are the same in every test; only the queue test pair chooses
            // terminal codes that do or do not overlap with them.
            var queueContext = CreateQueueContext([2, 4]);

            // Positional arguments: the tenth argument is what varies across the order-type tests
            // (random, expected, default). The rest stay the same everywhere: random ids and
            // number, defaults, a random string, true, false, no Guids, Pending status and one
            // default item.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                default,
                default,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                KitchenOrderProcessingStatus.Pending,
                [CreateDefaulOrderItem()],
                default);

            var eventContext = CreateEventContext();

            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            //Act
            var routeResult = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            // Route returns a tuple, and these tests only check the TerminalsRouting of its fifth
            // element.
            var actual = routeResult.Item5;

            //Assert
            actual.TerminalsRouting.Should().BeEmpty();
        }

        /// <summary>
        /// This is the positive counterpart of the first test. The setup is identical except that
        /// the terminal's allowed order type and the order's tenth argument share one value.
        /// </summary>
        [Fact]
        public void Route_OrderTypesRestriction_OrderHasSuitalbeType_ReturnsNotEmptyResult()
        {
            //Arrange
            var expectedOrderType = TestHelper.Fixture.Create<Guid>();

            var pluginConfiguration = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData()
            );

            var terminal = ModelsHelper.CreateEmptyTerminal();

            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new System.Collections.Generic.List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;

            // The terminal's list contains exactly expectedOrderType, the value passed to the
            // order below.
            terminal.OrdersPredicate.ShowOrderTypes = new System.Collections.Generic.List<Guid>()
            {
                expectedOrderType
            };

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });

            // The tenth argument here is expectedOrderType. It matches the terminal's single
            // allowed type, so routing is expected to be non-empty.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                default,
                default,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                expectedOrderType,
                KitchenOrderProcessingStatus.Pending,
                [CreateDefaulOrderItem()],
                default);

            var eventContext = CreateEventContext();

            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            //Act
            var routeResult = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            var actual = routeResult.Item5;

            //Assert
            actual.TerminalsRouting.Should().NotBeEmpty();
        }

        /// <summary>
        /// Here the order supplies a default order type while the terminal lists one generated
        /// type. The test expects no routing, so a default value does not satisfy a non-empty
        /// order-type list.
        /// </summary>
        [Fact]
        public void Route_OrderTypesRestriction_OrderHasNullType_ReturnsEmptyResult()
        {
            //Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData()
            );

            var terminal = ModelsHelper.CreateEmptyTerminal();

            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new System.Collections.Generic.List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;

            terminal.OrdersPredicate.ShowOrderTypes = new System.Collections.Generic.List<Guid>()
            {
                TestHelper.Fixture.Create<Guid>()
            };

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext([2, 4]);

            // The tenth argument is default, which the test name treats as the order having no
            // type.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                default,
                default,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                default,
                KitchenOrderProcessingStatus.Pending,
                [CreateDefaulOrderItem()],
                default);

            var eventContext = CreateEventContext();

            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            //Act
            var routeResult = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            var actual = routeResult.Item5;

            //Assert
            actual.TerminalsRouting.Should().BeEmpty();
        }

        /// <summary>
        /// The terminal accepts only queue code 5, while the queue context is built from codes 2
        /// and 4. With no overlap, routing is expected to be empty.
        /// </summary>
        [Fact]
        public void Route_QueuesRestriction_OrderHasNoSuitableQueues_ReturnsEmptyResult()
        {
            //Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData()
            );

            var terminal = ModelsHelper.CreateEmptyTerminal();

            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new System.Collections.Generic.List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;

            // Code 5 is chosen because it is outside the codes 2 and 4 passed to
            // CreateQueueContext below.
            terminal.OrdersPredicate.ShowQueueCodes = new System.Collections.Generic.List<int>()
            {
                5
            };

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });

            // The order is the same generic pending order used in the other tests, so only the
            // queue codes differ from the positive queue test.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                default,
                default,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                KitchenOrderProcessingStatus.Pending,
                [CreateDefaulOrderItem()],
                default);

            var eventContext = CreateEventContext();

            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            //Act
            var routeResult = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            var actual = routeResult.Item5;

            //Assert
            actual.TerminalsRouting.Should().BeEmpty();
        }

        /// <summary>
        /// The positive queue case: the terminal accepts code 4, and the queue context holds codes
        /// 2 and 4, so they overlap on code 4 and routing is expected to be non-empty.
        /// </summary>
        [Fact]
        public void Route_QueuesRestriction_OrderHasSuitableQueues_ReturnsNotEmptyResult()
        {
            // One constant feeds both the terminal's allowed codes and the queue context, which
            // keeps the overlap in place if the value is changed.
            const int queueCodeToFind = 4;
            //Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData()
            );

            var terminal = ModelsHelper.CreateEmptyTerminal();

            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new System.Collections.Generic.List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;

            terminal.OrdersPredicate.ShowQueueCodes = new System.Collections.Generic.List<int>()
            {
                queueCodeToFind
            };

            pluginConfiguration.Terminals.Add(terminal);

            // Code 2 is left in so that the match depends on one shared code, not on the whole
            // sets being equal.
            var queueContext = CreateQueueContext([2, queueCodeToFind]);

            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                default,
                default,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                KitchenOrderProcessingStatus.Pending,
                [CreateDefaulOrderItem()],
                default);

            var eventContext = CreateEventContext();

            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            //Act
            var routeResult = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            var actual = routeResult.Item5;

            //Assert
            actual.TerminalsRouting.Should().NotBeEmpty();
        }

        /// <summary>
        /// The terminal accepts one generated source code string. The order's only string argument
        /// is generated separately, and AutoFixture strings are built from new Guids, so they
        /// differ and routing is expected to be empty.
        /// </summary>
        [Fact]
        public void Route_SourceCodeRestriction_OrderHasNotSuitableSource_ReturnsEmptyResult()
        {
            //Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(
                PluginConfigurationHelper.CreateEmptyConfigurationData()
            );

            var terminal = ModelsHelper.CreateEmptyTerminal();

            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new System.Collections.Generic.List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;

            // A single random string makes the allowed list non-empty, so the restriction is
            // active, while ensuring it cannot equal the order's value.
            terminal.OrdersPredicate.ShowSourceCodes = new System.Collections.Generic.List<string>()
            {
                TestHelper.Fixture.Create<string>()
            };

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext([2, 4]);

            // The sixth argument is the order's only string and is generated independently of the
            // terminal's allowed source code.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                default,
                default,
                TestHelper.Fixture.Create<string>(),
                true,
                false,
                Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                KitchenOrderProcessingStatus.Pending,
                [CreateDefaulOrderItem()],
                default);

            var eventContext = CreateEventContext();

            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            //Act
            var routeResult = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);

            // As in the other negative tests, only emptiness of the routing list is checked, not
            // which terminals were considered.
            var actual = routeResult.Item5;

            //Assert
            actual.TerminalsRouting.Should().BeEmpty();
        }
    }
}
