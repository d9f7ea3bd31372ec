/*
 * Exercises TerminalRouter.Route to check when a terminal's routing entry carries a next order
 * status, and when an order's items get no item routing at all. Each test builds an empty plugin
 * configuration and adds one active terminal that shows empty orders. It then builds an order
 * context with one default kitchen item and wires the router over that configuration through the
 * class's own helpers. The tests differ only in the terminal's BumpToStatusCode, BumpUnpaidOrders
 * and main item predicates, and in two booleans of the order context, so comparing neighbouring
 * tests shows which input flips the result. Each assertion reads Item5 of the returned tuple and
 * its first terminal routing entry; First throws if that sequence is empty, which would fail the
 * test.
 */
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    /// <summary>
    /// Тесты для класса <see cref="TerminalRouter"/>
    /// </summary>
    public sealed partial class TerminalRouterTests
    {
        #region TerminalRouter.Route

        /// <summary>
        /// With BumpUnpaidOrders on and the status code "READY_FOR_COOKING", the router is expected
        /// to fill NextOrderStatus for the terminal's entry.
        /// </summary>
        [Fact]
        public void Route_BumpUnpaidOrders_HasValidBumpToStatusCode_ReturnsNotNullNextOrderStatus()
        {
            // Arrange
            var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            // The next line writes into this object, so the predicate from the class helper is
            // assigned first and the status code is set on that instance.
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.BumpUnpaidOrders = true;
            // An empty predicate list puts no production place restriction on items, unlike the
            // last test in this region.
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            // ShowEmptyOrders and IsActive are true in every test, so neither flag is the variable
            // under test.
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            configuration.Terminals.Add(terminal);

            // The queue context is built from the same values 2 and 4 in every test, so it is not
            // a factor in these results.
            var queueContext = CreateQueueContext(new[] { 2, 4 });
            // Positional arguments: the unnamed boolean just before skipCar is true here and
            // skipCar is false; the order state is Completed and the single item comes from
            // CreateDefaulOrderItem. The Guids, int and string created by the shared fixture fill
            // identifiers that the assertions do not inspect.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                orderStatus: default,
                KitchenOrderState.Completed,
                TestHelper.Fixture.Create<string>(),
                true,
                skipCar: false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new KitchenOrderItem[] { CreateDefaulOrderItem() },
                null
            );
            // Event and bump contexts come from the class's helpers and are built the same way in
            // every test.
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            // The router is set up over this configuration, so the terminal added above is one it
            // can route to.
            var router = SetupTerminalRouter(configuration);

            // Act
            var routingInfo = router.Route(eventContext, bumpContext, orderContext, queueContext);

            // Assert
            routingInfo.Item5.TerminalsRouting.First().NextOrderStatus.Should().NotBeNull();
        }

        /// <summary>
        /// Same setup as the first test except that BumpUnpaidOrders is false and the boolean
        /// before skipCar is false; NextOrderStatus is then expected to be null.
        /// </summary>
        [Fact]
        public void Route_DoNotBumpUnpaidOrders_OrderIsNotPaid_ReturnsNullNextOrderStatus()
        {
            // Arrange
            var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.BumpUnpaidOrders = false;
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            configuration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });
            // Here the unnamed boolean before skipCar is false, the case the test name calls an
            // unpaid order.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                orderStatus: default,
                KitchenOrderState.Completed,
                TestHelper.Fixture.Create<string>(),
                false,
                skipCar: false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new KitchenOrderItem[] { CreateDefaulOrderItem() },
                null
            );
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var router = SetupTerminalRouter(configuration);

            // Act
            var routingInfo = router.Route(eventContext, bumpContext, orderContext, queueContext);

            // Assert
            routingInfo.Item5.TerminalsRouting.First().NextOrderStatus.Should().BeNull();
        }

        /// <summary>
        /// BumpUnpaidOrders is false but the boolean before skipCar is true, so setting skipCar to
        /// true is the input expected to suppress NextOrderStatus.
        /// </summary>
        [Fact]
        public void Route_DoNotBumpUnpaidOrders_OrderIsPaid_SkipCarIsTrue_ReturnsNullNextOrderStatus()
        {
            // Arrange
            var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.BumpUnpaidOrders = false;
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            configuration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });
            // skipCar: true is the only order context difference from the next test, which expects
            // a non-null status.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                orderStatus: default,
                KitchenOrderState.Completed,
                TestHelper.Fixture.Create<string>(),
                true,
                skipCar: true,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new KitchenOrderItem[] { CreateDefaulOrderItem() },
                null
            );
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var router = SetupTerminalRouter(configuration);

            // Act
            var routingInfo = router.Route(eventContext, bumpContext, orderContext, queueContext);

            // Assert
            routingInfo.Item5.TerminalsRouting.First().NextOrderStatus.Should().BeNull();
        }

        /// <summary>
        /// Control case for the two tests above: boolean true, skipCar false and BumpUnpaidOrders
        /// false, and a non-null status is expected.
        /// </summary>
        [Fact]
        public void Route_DoNotBumpUnpaidOrders_OrderIsPaid_SkipCarIsFalse_ReturnsNotNullNextOrderStatus()
        {
            // Arrange
            var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            terminal.BumpUnpaidOrders = false;
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            configuration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                orderStatus: default,
                KitchenOrderState.Completed,
                TestHelper.Fixture.Create<string>(),
                true,
                skipCar: false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new KitchenOrderItem[] { CreateDefaulOrderItem() },
                null
            );
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var router = SetupTerminalRouter(configuration);

            // Act
            var routingInfo = router.Route(eventContext, bumpContext, orderContext, queueContext);

            // Assert
            routingInfo.Item5.TerminalsRouting.First().NextOrderStatus.Should().NotBeNull();
        }

        /// <summary>
        /// Same inputs as the previous test except BumpToStatusCode, showing that an unrecognised
        /// code by itself yields a null NextOrderStatus.
        /// </summary>
        [Fact]
        public void Route_UndefinedBumpToStatusCode_ReturnsNullNextOrderStatus()
        {
            // Arrange
            var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // AutoFixture yields an arbitrary generated string here, so the code does not equal
            // "READY_FOR_COOKING", the value the previous test shows leads to a non-null status.
            terminal.OrdersPredicate.BumpToStatusCode = TestHelper.Fixture.Create<string>();
            terminal.BumpUnpaidOrders = false;
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            configuration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                orderStatus: default,
                KitchenOrderState.Completed,
                TestHelper.Fixture.Create<string>(),
                true,
                skipCar: false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new KitchenOrderItem[] { CreateDefaulOrderItem() },
                null
            );
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var router = SetupTerminalRouter(configuration);

            // Act
            var routingInfo = router.Route(eventContext, bumpContext, orderContext, queueContext);

            // Assert
            routingInfo.Item5.TerminalsRouting.First().NextOrderStatus.Should().BeNull();
        }

        /// <summary>
        /// When the order's only item does not match a production place restriction, the terminal
        /// still gets a routing entry but its item routing is empty. BumpUnpaidOrders is left as
        /// CreateEmptyTerminal sets it, since only item routing is asserted.
        /// </summary>
        [Fact]
        public void Route_ProductionPlaceRestriction_ItemHasNotSuitableProductionPlace_DoNotReturnRoutingForItem()
        {
            // Arrange
            var kitchenItem = CreateDefaulOrderItem();

            var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
            // A single main item predicate restricts routed items to one production place.
            terminal.MainItemsPredicates = new List<MainItemsPredicate>
            {
                new MainItemsPredicate
                {
                    // A freshly generated Guid, which in practice cannot coincide with the
                    // production place of the default item, so the item matches no predicate.
                    ProductionPlaceCode = TestHelper.Fixture.Create<Guid>()
                }
            };
            terminal.ShowEmptyOrders = true;
            terminal.IsActive = true;
            configuration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(new[] { 2, 4 });
            // Apart from the items array holding kitchenItem, this order context is built like the
            // one in the control test above, so the predicate is what changes the outcome.
            var orderContext = new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                orderStatus: default,
                KitchenOrderState.Completed,
                TestHelper.Fixture.Create<string>(),
                true,
                skipCar: false,
                new[] { TestHelper.Fixture.Create<Guid>() },
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderProcessingStatus),
                new KitchenOrderItem[] { kitchenItem },
                null
            );
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var router = SetupTerminalRouter(configuration);

            // Act
            var routingInfo = router.Route(eventContext, bumpContext, orderContext, queueContext);

            // Assert
            routingInfo.Item5.TerminalsRouting.First().OrderItemsRouting.Should().BeEmpty();
        }

        #endregion
    }
}
