/*
 * Tests how TerminalRouter.Route applies order-level restrictions on a terminal: allowed source
 * codes, allowed kitchen statuses, hiding empty orders, and all four Show lists at once. Each test
 * starts from empty configuration data and adds one terminal with a fresh OrdersPredicate and an
 * empty MainItemsPredicates list. It then builds an OrderContext holding one default item that
 * either matches or misses the configured lists. Route gets event, bump, order and queue contexts
 * from CreateEventContext, CreateBumpContext and CreateQueueContext. Only the fifth element of the
 * returned tuple is read, and the assertion checks just whether its TerminalsRouting is empty, not
 * which terminal was chosen.
 */
using System;
using System.Collections.Generic;
using AutoFixture;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed partial class TerminalRouterTests
    {
        #region Routing By Source Code
        
        /// <summary>
        /// The terminal allows exactly one source code, and the order carries that same generated
        /// string, so the source restriction has a match and a non-empty result is expected.
        /// </summary>
        [Fact]
        public void Route_SourceCodeRestriction_OrderHasSuitableSource_ReturnsNotEmptyResult()
        {
            // Arrange
            var sourceCode = TestHelper.Fixture.Create<string>();
            // Every test builds its configuration the same way, from empty data, and then adds its
            // terminal through configuration.Terminals.
            var configurationData = PluginConfigurationHelper.CreateEmptyConfigurationData();
            var configuration = PluginConfigurationHelper.Create(configurationData);
            var terminal = ModelsHelper.CreateEmptyTerminal();
            // OrdersPredicate is replaced before any Show list is assigned, because the
            // assignments below write into this object.
            terminal.OrdersPredicate = CreateOrderPredicate();
            // No item predicates are configured, so the outcome depends on the order-level
            // settings of the terminal.
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            // ShowEmptyOrders is true here as in the status and combined tests, so the source-code
            // list is the setting this test varies.
            terminal.ShowEmptyOrders = true;
            // Because AutoFixture generates sourceCode, the match comes only from passing this
            // same variable here and into the OrderContext below.
            terminal.OrdersPredicate.ShowSourceCodes = new List<string> { sourceCode };
            configuration.Terminals.Add(terminal);
            
            // The queue codes 2 and 4 are passed as in the other tests. This test assigns no
            // ShowQueueCodes, so they are not what it checks.
            var queueContext = CreateQueueContext(new[] {2, 4});
            // Only the source code argument is tied to the terminal setup. The other arguments are
            // generated values or the same fixed values used across these tests.
            var orderContext = new OrderContext(
                // Id?
                TestHelper.Fixture.Create<Guid>(),
                // CourseId?
                TestHelper.Fixture.Create<Guid>(),
                // QueueNumber?
                TestHelper.Fixture.Create<int>(),
                // OrderStatusAtBrarovoFront?
                OrderStatus.New,
                // CurrentStatus?
                KitchenOrderState.Queued,
                // Source code?
                sourceCode,
                // Is prepaid?
                true,
                // IsDelivery?
                false,
                // OrderAlteredProductsIds?
                Array.Empty<Guid>(),
                // OrderTypeId?
                TestHelper.Fixture.Create<Guid>(),
                // ProcessingStatus?
                default(KitchenOrderProcessingStatus),
                // OrderItems?
                new[] { CreateDefaulOrderItem() },
                // DeletedOrderItems?
                null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            // SetupTerminalRouter receives the configuration only after the terminal has been
            // added to it.
            var service = SetupTerminalRouter(configuration);
            
            // Act
            var result = service.Route(eventContext, bumpContext, orderContext, queueContext).Item5;
            
            // Assert
            result.TerminalsRouting.Should().NotBeEmpty();
        }

        #endregion

        #region Routing By Order Status
        
        /// <summary>
        /// The terminal accepts only the Cooking status name while the order's CurrentStatus is
        /// Queued, so the status list has no match and an empty result is expected.
        /// </summary>
        [Fact]
        public void Route_StatusesRestriction_OrderHasNotSuitableStatus_ReturnsEmptyResult()
        {
            // Arrange
            var orderTypeId = TestHelper.Fixture.Create<Guid>();
            var configurationData = PluginConfigurationHelper.CreateEmptyConfigurationData();
            var configuration = PluginConfigurationHelper.Create(configurationData);
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;
            // ShowStatuses holds status names as strings, so the enum value is converted with
            // KitchenStatusHelper.GetOrderStatusName, the same call every status test here uses.
            terminal.OrdersPredicate.ShowStatuses = new List<string> { KitchenStatusHelper.GetOrderStatusName(KitchenOrderState.Cooking) };
            configuration.Terminals.Add(terminal);
            
            // The queue context matches the other tests, so the status mismatch is the only
            // intended cause of the empty result.
            var queueContext = CreateQueueContext(new[] {2, 4});
            // Suitable context + one issue
            var orderContext = new OrderContext(
                // Id?
                TestHelper.Fixture.Create<Guid>(),
                // CourseId?
                TestHelper.Fixture.Create<Guid>(),
                // QueueNumber?
                TestHelper.Fixture.Create<int>(),
                // OrderStatusAtBrarovoFront?
                OrderStatus.New,
                // CurrentStatus?
                KitchenOrderState.Queued,
                // Source code?
                TestHelper.Fixture.Create<string>(),
                // Is prepaid?
                true,
                // IsDelivery?
                false,
                // OrderAlteredProductsIds?
                Array.Empty<Guid>(),
                // OrderTypeId?
                orderTypeId,
                // ProcessingStatus?
                default(KitchenOrderProcessingStatus),
                // OrderItems?
                new[] { CreateDefaulOrderItem() },
                // DeletedOrderItems?
                null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            // The router is created after the terminal with its Cooking-only status list is in
            // place.
            var service = SetupTerminalRouter(configuration);
            
            // Act
            var result = service.Route(eventContext, bumpContext, orderContext, queueContext).Item5;
            
            // Assert
            result.TerminalsRouting.Should().BeEmpty();
        }
        
        /// <summary>
        /// Mirror of the previous test: the terminal's status list and the order's CurrentStatus
        /// both come from the single status variable, Cooking, so they match and a non-empty result
        /// is expected.
        /// </summary>
        [Fact]
        public void Route_StatusesRestriction_OrderHasSuitableStatus_ReturnsNotEmptyResult()
        {
            // Arrange
            var status = KitchenOrderState.Cooking;
            // orderTypeId is passed to the order, but this test assigns no ShowOrderTypes, so the
            // value only fixes the order's type id.
            var orderTypeId = TestHelper.Fixture.Create<Guid>();
            var configurationData = PluginConfigurationHelper.CreateEmptyConfigurationData();
            var configuration = PluginConfigurationHelper.Create(configurationData);
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            terminal.ShowEmptyOrders = true;
            // The name is built from the same status variable that the OrderContext below takes as
            // CurrentStatus.
            terminal.OrdersPredicate.ShowStatuses = new List<string> { KitchenStatusHelper.GetOrderStatusName(status) };
            configuration.Terminals.Add(terminal);
            
            var queueContext = CreateQueueContext(new[] {2, 4});
            // CurrentStatus uses the status variable. Changing it without changing ShowStatuses
            // above turns this test into the mismatch case.
            var orderContext = new OrderContext(
                // Id?
                TestHelper.Fixture.Create<Guid>(),
                // CourseId?
                TestHelper.Fixture.Create<Guid>(),
                // QueueNumber?
                TestHelper.Fixture.Create<int>(),
                // OrderStatusAtBrarovoFront?
                OrderStatus.New,
                // CurrentStatus?
                status,
                // Source code?
                TestHelper.Fixture.Create<string>(),
                // Is prepaid?
                true,
                // IsDelivery?
                false,
                // OrderAlteredProductsIds?
                Array.Empty<Guid>(),
                // OrderTypeId?
                orderTypeId,
                // ProcessingStatus?
                default(KitchenOrderProcessingStatus),
                // OrderItems?
                new[] { CreateDefaulOrderItem() },
                // DeletedOrderItems?
                null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            var service = SetupTerminalRouter(configuration);
            
            // Act
            var result = service.Route(eventContext, bumpContext, orderContext, queueContext).Item5;
            
            // Assert
            result.TerminalsRouting.Should().NotBeEmpty();
        }

        #endregion

        #region Routing Empty Orders
        
        /// <summary>
        /// ShowEmptyOrders is false and none of the Show lists is assigned here, so the expected
        /// empty result is tied to the empty-order setting rather than to a source, status, type or
        /// queue list.
        /// </summary>
        [Fact]
        public void Route_NoItemsToRoute_TerminalShouldNotShowEmptyOrders_ReturnsEmptyResult()
        {
            // Arrange
            var status = KitchenOrderState.Queued;
            var configurationData = PluginConfigurationHelper.CreateEmptyConfigurationData();
            var configuration = PluginConfigurationHelper.Create(configurationData);
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // The empty item-predicate list is the same as in the other tests; here it is paired
            // with ShowEmptyOrders false.
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            // Only this test sets ShowEmptyOrders to false; the other four set it to true.
            terminal.ShowEmptyOrders = false;
            configuration.Terminals.Add(terminal);
            
            // The queue codes are the same 2 and 4 as elsewhere, so they do not distinguish this
            // case.
            var queueContext = CreateQueueContext(new[] {2, 4});
            // All items should be removed => order considered empty
            var orderContext = new OrderContext(
                // Id?
                TestHelper.Fixture.Create<Guid>(),
                // CourseId?
                TestHelper.Fixture.Create<Guid>(),
                // QueueNumber?
                TestHelper.Fixture.Create<int>(),
                // OrderStatusAtBrarovoFront?
                OrderStatus.New,
                // CurrentStatus?
                status,
                // Source code?
                TestHelper.Fixture.Create<string>(),
                // Is prepaid?
                true,
                // IsDelivery?
                false,
                // OrderAlteredProductsIds?
                Array.Empty<Guid>(),
                // OrderTypeId?
                TestHelper.Fixture.Create<Guid>(),
                // ProcessingStatus?
                default(KitchenOrderProcessingStatus),
                // OrderItems?
                new[] { CreateDefaulOrderItem() },
                // DeletedOrderItems?
                null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            // The router is built from a configuration whose only change from the passing tests is
            // the ShowEmptyOrders flag and the unassigned Show lists.
            var service = SetupTerminalRouter(configuration);
            
            // Act
            var result = service.Route(eventContext, bumpContext, orderContext, queueContext).Item5;
            
            // Assert
            result.TerminalsRouting.Should().BeEmpty();
        }

        #endregion
        
        #region Combining Multiple Routing Rules

        /// <summary>
        /// All four order restrictions are filled together, each with a value the order or queue
        /// context also carries: order type id, queue code 4, source code and the Queued status
        /// name. A non-empty result is expected when all of them match.
        /// </summary>
        [Fact]
        public void Route_HasAllRestrictions_OrderPassRestrictions_ReturnsNotEmptyResult()
        {
            // Arrange
            const int queueOneCode = 4;
            // The one status value feeds both ShowStatuses and the order's CurrentStatus, so the
            // two cannot drift apart.
            const KitchenOrderState status = KitchenOrderState.Queued;
            var sourceCode = TestHelper.Fixture.Create<string>();
            var orderTypeId = TestHelper.Fixture.Create<Guid>();
            var configurationData = PluginConfigurationHelper.CreateEmptyConfigurationData();
            var configuration = PluginConfigurationHelper.Create(configurationData);
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // With all possible restrictions
            terminal.OrdersPredicate.ShowOrderTypes = new List<Guid> { orderTypeId };
            // queueOneCode, 4, is also the second code passed to CreateQueueContext below, so the
            // queue list has a value present in that context.
            terminal.OrdersPredicate.ShowQueueCodes = new List<int> { queueOneCode };
            // The same generated sourceCode is given to the OrderContext, which satisfies the
            // source-code list.
            terminal.OrdersPredicate.ShowSourceCodes = new List<string> { sourceCode };
            terminal.OrdersPredicate.ShowStatuses = new List<string> { KitchenStatusHelper.GetOrderStatusName(status) };
            // With empty predicates to not to influence result
            terminal.MainItemsPredicates = new List<MainItemsPredicate>();
            // ShowEmptyOrders is true so that the empty-order setting does not decide this case.
            terminal.ShowEmptyOrders = true;
            configuration.Terminals.Add(terminal);
            
            // The array also holds 2, which ShowQueueCodes does not list. The test still expects a
            // non-empty result, so one listed code among them is enough.
            var queueContext = CreateQueueContext(new[] {2, queueOneCode});
            // orderTypeId, status and sourceCode are passed here, matching the three restriction
            // lists that read values from the order itself.
            var orderContext = new OrderContext(
                // Id?
                TestHelper.Fixture.Create<Guid>(),
                // CourseId?
                TestHelper.Fixture.Create<Guid>(),
                // QueueNumber?
                TestHelper.Fixture.Create<int>(),
                // OrderStatusAtBrarovoFront?
                OrderStatus.New,
                // CurrentStatus?
                status,
                // Source code?
                sourceCode,
                // Is prepaid?
                true,
                // IsDelivery?
                false,
                // OrderAlteredProductsIds?
                Array.Empty<Guid>(),
                // OrderTypeId?
                orderTypeId,
                // ProcessingStatus?
                default(KitchenOrderProcessingStatus),
                // OrderItems?
                new[] { CreateDefaulOrderItem() },
                // DeletedOrderItems?
                null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();
            // The router receives the configuration with all four lists filled, and the assertion
            // below only checks that some routing was produced.
            var service = SetupTerminalRouter(configuration);
            
            // Act
            var result = service.Route(eventContext, bumpContext, orderContext, queueContext).Item5;
            
            // Assert
            result.TerminalsRouting.Should().NotBeEmpty();
        }

        #endregion
    }
}
