/*
 * Runs xUnit tests on TerminalRouter.Route, all covering configurations that should route the
 * order to no terminal. Each test builds a plugin configuration from empty configuration data and
 * adds zero, one or two terminals set up to fail one routing condition. It then creates queue,
 * order, event and bump contexts, passes the configuration to SetupTerminalRouter, and calls
 * Route. Each test adds its terminals before calling SetupTerminalRouter. Only the fifth element
 * of the tuple that Route returns is checked, and its TerminalsRouting must be empty.
 */
using System;
using System.Collections.Generic;
using AutoFixture;
using AutoFixture.AutoMoq;
using FluentAssertions;
using Moq;
using Microsoft.Extensions.Logging;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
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

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed partial class TerminalRouterTests
    {
        /// <summary>
        /// Mock fields are shared by every test in the partial class, and xUnit creates a new class
        /// instance for each test, so no setup or recorded call carries over between tests.
        /// </summary>
        private readonly Mock<IPluginLogger> _logMock;
        private readonly Mock<IRoutingRepository> _routingRepositoryMock;
        private readonly Mock<IPluginContextService> _pluginContextServiceMock;
        private readonly Mock<Configuration.Services.Contracts.IConfigurationManager> _configurationManagerMock;

        /// <summary>
        /// The mocks are built with no setups, so Moq's default loose behavior returns default
        /// values for any member that SetupTerminalRouter or Route calls on them.
        /// </summary>
        public TerminalRouterTests()
        {
            _logMock = new Mock<IPluginLogger>();
            _routingRepositoryMock = new Mock<IRoutingRepository>();
            _pluginContextServiceMock = new Mock<IPluginContextService>();
            _configurationManagerMock = new Mock<Configuration.Services.Contracts.IConfigurationManager>();
        }

        /// <summary>
        /// This is the baseline case: with no terminals in the configuration, there is nothing to
        /// route to.
        /// </summary>
        [Fact]
        public void Route_NoTerminalsInConfig_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            // The same queue context arguments are used in every test in this file, so the queue
            // is never the cause of an empty result.
            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            // Route returns a tuple, and these tests inspect only Item5, the routing context that
            // holds TerminalsRouting.
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_OrderPredicateIsNull_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            // The terminal starts from the helper's empty terminal and changes only the one
            // property under test.
            var terminal = ModelsHelper.CreateEmptyTerminal();
            // A terminal without an order predicate gets nothing routed to it, even though it is
            // the only terminal in the configuration.
            terminal.OrdersPredicate = null;
            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_InactiveTerminal_HasNoBackupTerminalCode_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            var terminal = ModelsHelper.CreateEmptyTerminal();
            // A predicate is set here so that inactivity, not a missing predicate, is what leaves
            // the result empty.
            terminal.OrdersPredicate = CreateOrderPredicate();
            // The terminal is inactive and BackupTerminalCodes is left as CreateEmptyTerminal
            // produced it, so there is no fallback target.
            terminal.IsActive = false;

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_ActiveTerminal_HasOrderIdsRestriction_HasNoBackupTerminalCode_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // Adding one fresh random Guid makes OrderIds non-empty. AutoFixture Guids are new
            // each time, so the id is not expected to match the default order context's id, and
            // the restriction excludes the order.
            terminal.OrderIds.Add(TestHelper.Fixture.Create<Guid>());
            // The terminal is explicitly active, which shows that the OrderIds restriction alone
            // blocks routing.
            terminal.IsActive = true;

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_InactiveTerminal_NoBackupTerminalsInConfig_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            terminal.IsActive = false;
            // The backup code is a random fixture string, and since this terminal is the only one
            // in the configuration, the code cannot resolve to any terminal.
            terminal.BackupTerminalCodes = new List<string> { TestHelper.Fixture.Create<string>() };

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_InactiveTerminal_NoBackupTerminalFound_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            // terminal1 is active but gets no order predicate, so it could only receive the order
            // as a backup.
            var terminal1 = ModelsHelper.CreateEmptyTerminal();
            terminal1.IsActive = true;
            var terminal2 = ModelsHelper.CreateEmptyTerminal();
            terminal2.OrdersPredicate = CreateOrderPredicate();
            terminal2.IsActive = false;
            // terminal2's backup code is a random fixture string, not terminal1.Code, so the
            // backup lookup finds no terminal even though an active terminal exists.
            terminal2.BackupTerminalCodes = new List<string> { TestHelper.Fixture.Create<string>() };

            // terminal2, the one with the predicate, is added before terminal1, the same order
            // used in the next test.
            pluginConfiguration.Terminals.Add(terminal2);
            pluginConfiguration.Terminals.Add(terminal1);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_InactiveTerminal_BackupTerminalInactive_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

            var terminal1 = ModelsHelper.CreateEmptyTerminal();
            // Here the backup terminal exists but is itself inactive.
            terminal1.IsActive = false;
            var terminal2 = ModelsHelper.CreateEmptyTerminal();
            terminal2.OrdersPredicate = CreateOrderPredicate();
            terminal2.IsActive = false;
            // The backup points at terminal1 by its real code, so the lookup succeeds, and
            // terminal1's inactivity is the only reason the result is empty.
            terminal2.BackupTerminalCodes = new List<string> { terminal1.Code };

            pluginConfiguration.Terminals.Add(terminal2);
            pluginConfiguration.Terminals.Add(terminal1);

            var queueContext = CreateQueueContext(2, 4);
            var orderContext = CreateDefaultOrderContext();
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_OrderDeleted_TerminalShouldNotShowCancelledOrders_ReturnsEmptyResult()
        {
            // Arrange
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // The terminal hides cancelled orders, which this test pairs with a deleted order.
            terminal.ShowCancelledOrders = false;

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            // Built directly instead of through CreateDefaultOrderContext so that the status can
            // be OrderStatus.Deleted. The payment array is empty, and a single default order item
            // keeps the order non-empty.
            var orderContext = new OrderContext(TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<int>(),
                OrderStatus.Deleted, default(KitchenOrderState), TestHelper.Fixture.Create<string>(), true, false, Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(), default(KitchenOrderProcessingStatus), new[] { CreateDefaulOrderItem() }, null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            var routingContext = result.Item5;

            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }

        [Fact]
        public void Route_OrderHasInvisiblePayment_ReturnsEmptyResult()
        {
            // Arrange
            var paymentId = TestHelper.Fixture.Create<Guid>();
            var pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
            var terminal = ModelsHelper.CreateEmptyTerminal();
            terminal.OrdersPredicate = CreateOrderPredicate();
            // One payment rule is attached, binding a generated payment type id to the INVISIBLE
            // view mode.
            terminal.DisplayOrdersByPayment = new List<PaymentSettings> { new()
            {
                PaymentTypeId = paymentId,
                ViewMode = "INVISIBLE"
            }};

            pluginConfiguration.Terminals.Add(terminal);

            var queueContext = CreateQueueContext(2, 4);
            // The status is OrderStatus.New, so deletion plays no part here. The payment id array
            // holds the same paymentId as the terminal's INVISIBLE rule, which is what should keep
            // the order off the terminal.
            var orderContext = new OrderContext(TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<int>(),
                OrderStatus.New, default(KitchenOrderState), TestHelper.Fixture.Create<string>(), true, false, new[] { paymentId },
                TestHelper.Fixture.Create<Guid>(), default(KitchenOrderProcessingStatus), new[] { CreateDefaulOrderItem() }, null);
            var eventContext = CreateEventContext();
            var bumpContext = CreateBumpContext();

            var terminalRouter = SetupTerminalRouter(pluginConfiguration);

            // Act
            var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
            // The result is read the same way as in the other tests, so all cases in this file
            // share one assertion on TerminalsRouting.
            var routingContext = result.Item5;
            
            // Assert
            routingContext.TerminalsRouting.Should().BeEmpty();
        }
    }
}
