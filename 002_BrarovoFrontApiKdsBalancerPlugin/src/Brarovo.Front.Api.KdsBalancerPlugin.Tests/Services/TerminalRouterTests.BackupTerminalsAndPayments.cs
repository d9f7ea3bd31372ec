/*
 * Checks how TerminalRouter.Route handles an inactive terminal that names a backup terminal, and
 * how it picks a payment-based view mode for a terminal. Each test builds a PluginConfiguration
 * from empty configuration data, adds hand-configured Terminal objects, and builds queue, order,
 * event and bump contexts. It then calls Route and inspects TerminalsRouting on the
 * TerminalRoutingContext in the fifth element of the returned tuple. Order data and terminal
 * filters are tied together through shared local values, so a match or a mismatch is set up on
 * purpose rather than left to chance.
 */
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalRouterTests
{
    /// <summary>
    /// The main terminal's filters are set so that none of them match the order, and the inactive
    /// terminal's filters match it exactly. This test asserts only that routing is not empty, not
    /// which terminal code appears.
    /// </summary>
    [Fact]
    public void Route_InactiveTerminal_HasBackupTerminal_OrderPassMainTerminalRestrictions_ReturnsNotEmptyResult()
    {
        // The same queue code goes into the queue context and the inactive terminal's
        // ShowQueueCodes, so that filter matches.
        int orderQueueCode = 4;
        KitchenOrderState orderStatus = KitchenOrderState.Queued;
        // The source code and order type are generated once and passed both to the order context
        // and to the inactive terminal's filters, keeping the two in step.
        string orderSourceCode = TestHelper.Fixture.Create<string>();
        Guid orderType = TestHelper.Fixture.Create<Guid>();

        PluginConfiguration pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

        Terminal mainTerminal = ModelsHelper.CreateEmptyTerminal();
        mainTerminal.OrdersPredicate = CreateOrderPredicate();
        // Each main-terminal filter list holds only a freshly generated value, so it is built not
        // to match the order's type, queue code or source code.
        mainTerminal.OrdersPredicate.ShowOrderTypes = new List<Guid> { TestHelper.Fixture.Create<Guid>() };
        mainTerminal.OrdersPredicate.ShowQueueCodes = new List<int> { TestHelper.Fixture.Create<int>() };
        mainTerminal.OrdersPredicate.ShowSourceCodes = new List<string> { TestHelper.Fixture.Create<string>() };
        // orderStatus + 1 is the next KitchenOrderState value after Queued, so the main terminal
        // shows a status name different from the order's.
        mainTerminal.OrdersPredicate.ShowStatuses = new List<string> { KitchenStatusHelper.GetOrderStatusName(orderStatus + 1) };
        mainTerminal.MainItemsPredicates = new List<MainItemsPredicate>();
        // With ShowEmptyOrders off and no MainItemsPredicates, the main terminal gets no help from
        // its empty-order setting either.
        mainTerminal.ShowEmptyOrders = false;
        mainTerminal.IsActive = true;

        Terminal inactiveTerminal = ModelsHelper.CreateEmptyTerminal();
        inactiveTerminal.OrdersPredicate = CreateOrderPredicate();
        inactiveTerminal.OrdersPredicate.ShowOrderTypes = new List<Guid> { orderType };
        inactiveTerminal.OrdersPredicate.ShowQueueCodes = new List<int> { orderQueueCode };
        inactiveTerminal.OrdersPredicate.ShowSourceCodes = new List<string> { orderSourceCode };
        inactiveTerminal.OrdersPredicate.ShowStatuses = new List<string> { KitchenStatusHelper.GetOrderStatusName(orderStatus) };
        inactiveTerminal.MainItemsPredicates = new List<MainItemsPredicate>();
        inactiveTerminal.ShowEmptyOrders = true;
        // The backup list refers to the main terminal by its Code, which links the two terminals.
        inactiveTerminal.BackupTerminalCodes = new List<string> { mainTerminal.Code };
        // The inactive terminal is the only one whose filters accept the order, but IsActive false
        // means routing has to go through its backup.
        inactiveTerminal.IsActive = false;

        // The inactive terminal is added before its backup, so the backup appears later in
        // Terminals.
        pluginConfiguration.Terminals.Add(inactiveTerminal);
        pluginConfiguration.Terminals.Add(mainTerminal);

        QueueContext queueContext = CreateQueueContext(2, orderQueueCode);
        // The fifth argument is the kitchen state, the sixth the source code, the ninth the
        // payment type ids (none here) and the tenth the order type. These are the positions the
        // terminal filters are matched against.
        OrderContext orderContext = new OrderContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(),
            OrderStatus.New,
            orderStatus,
            orderSourceCode,
            true,
            false,
            Array.Empty<Guid>(),
            orderType,
            KitchenOrderProcessingStatus.WaitingForPreparation,
            new[] { CreateDefaulOrderItem() },
            null);
        EventContext eventContext = CreateEventContext();
        BumpContext bumpContext = CreateBumpContext();

        TerminalRouter terminalRouter = SetupTerminalRouter(pluginConfiguration);

        // Route returns a tuple, and only its fifth element, the routing context, is checked in
        // these tests.
        var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
        TerminalRoutingContext terminalRoutingContext = result.Item5;

        terminalRoutingContext.TerminalsRouting.Should().NotBeEmpty();

    }

    /// <summary>
    /// Unlike the first test, neither terminal gets targeted filter values. The check is that the
    /// first routing entry carries the backup's code instead of the inactive terminal's.
    /// </summary>
    [Fact]
    public void Route_InactiveTerminal_HasBackupTerminal_ReturnsBackupTerminalCode()
    {
        int orderQueueCode = 4;
        KitchenOrderState orderStatus = KitchenOrderState.Queued;
        string orderSourceCode = TestHelper.Fixture.Create<string>();
        Guid orderType = TestHelper.Fixture.Create<Guid>();

        PluginConfiguration pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

        // The main terminal only gets IsActive and an order predicate, with no ShowEmptyOrders or
        // MainItemsPredicates set here.
        Terminal mainTerminal = ModelsHelper.CreateEmptyTerminal();
        mainTerminal.IsActive = true;
        mainTerminal.OrdersPredicate = CreateOrderPredicate();

        Terminal inactiveTerminal = ModelsHelper.CreateEmptyTerminal();
        inactiveTerminal.OrdersPredicate = CreateOrderPredicate();
        inactiveTerminal.MainItemsPredicates = new List<MainItemsPredicate>();
        inactiveTerminal.ShowEmptyOrders = true;
        // The inactive terminal points to the main terminal as its only backup.
        inactiveTerminal.BackupTerminalCodes = new List<string> { mainTerminal.Code };
        inactiveTerminal.IsActive = false;

        pluginConfiguration.Terminals.Add(inactiveTerminal);
        pluginConfiguration.Terminals.Add(mainTerminal);

        QueueContext queueContext = CreateQueueContext(2, orderQueueCode);
        OrderContext orderContext = new OrderContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(),
            OrderStatus.New,
            orderStatus,
            orderSourceCode,
            true,
            false,
            Array.Empty<Guid>(),
            orderType,
            KitchenOrderProcessingStatus.WaitingForPreparation,
            new[] { CreateDefaulOrderItem() },
            null);
        EventContext eventContext = CreateEventContext();
        BumpContext bumpContext = CreateBumpContext();

        TerminalRouter terminalRouter = SetupTerminalRouter(pluginConfiguration);

        var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
        TerminalRoutingContext terminalRoutingContext = result.Item5;
        // The first routing entry must carry the active backup terminal's code, so the inactive
        // terminal is replaced by its backup in the result.
        terminalRoutingContext.TerminalsRouting.First().TerminalCode.Should().Be(mainTerminal.Code);
    }

    /// <summary>
    /// The terminal's single PaymentSettings entry uses the same payment type id that the order
    /// carries. Routing is expected to copy that entry's ViewMode into the routing entry.
    /// </summary>
    [Fact]
    public void Route_TerminalHasPaymentsSettings_ReturnsPaymentViewModeFromSettings()
    {
        var paymentTypeId = TestHelper.Fixture.Create<Guid>();
        var viewMode = TestHelper.Fixture.Create<string>();

        PluginConfiguration pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

        Terminal mainTerminal = ModelsHelper.CreateEmptyTerminal();
        mainTerminal.OrdersPredicate = CreateOrderPredicate();
        mainTerminal.MainItemsPredicates = new List<MainItemsPredicate>();
        mainTerminal.ShowEmptyOrders = true;
        mainTerminal.IsActive = true;
        // DisplayOrdersByPayment maps a payment type id to the view mode used for orders paid that
        // way.
        mainTerminal.DisplayOrdersByPayment = new List<PaymentSettings>
        {
            new PaymentSettings
            {
                PaymentTypeId = paymentTypeId,
                ViewMode = viewMode,
            }
        };

        pluginConfiguration.Terminals.Add(mainTerminal);

        QueueContext queueContext = CreateQueueContext(2, 4);

        // The ninth argument holds paymentTypeId, the same id as in the terminal's
        // PaymentSettings, which is what makes the view mode apply.
        OrderContext orderContext = new OrderContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(),
            OrderStatus.New,
            KitchenOrderState.Queued,
            TestHelper.Fixture.Create<string>(),
            true,
            false,
            new[] { paymentTypeId },
            TestHelper.Fixture.Create<Guid>(),
            KitchenOrderProcessingStatus.WaitingForPreparation,
            new[] { CreateDefaulOrderItem() },
            null);

        EventContext eventContext = CreateEventContext();
        BumpContext bumpContext = CreateBumpContext();

        TerminalRouter terminalRouter = SetupTerminalRouter(pluginConfiguration);
        var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
        TerminalRoutingContext terminalRoutingContext = result.Item5;
        
        // The view mode string comes back unchanged from the matching PaymentSettings entry.
        terminalRoutingContext.TerminalsRouting.First().ViewMode.Should().Be(viewMode);
    }

    /// <summary>
    /// Same setup as the matching-payment test, except that the terminal's PaymentSettings uses a
    /// separately generated payment type id.
    /// </summary>
    [Fact]
    public void Route_TerminalHasPaymentsSettings_OrderPaymentsNotSuit_ReturnsNullPaymentViewMode()
    {
        var paymentTypeId = TestHelper.Fixture.Create<Guid>();
        var viewMode = TestHelper.Fixture.Create<string>();

        PluginConfiguration pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

        Terminal mainTerminal = ModelsHelper.CreateEmptyTerminal();
        mainTerminal.OrdersPredicate = CreateOrderPredicate();
        mainTerminal.MainItemsPredicates = new List<MainItemsPredicate>();
        mainTerminal.ShowEmptyOrders = true;
        mainTerminal.IsActive = true;
        mainTerminal.DisplayOrdersByPayment = new List<PaymentSettings>
        {
            new PaymentSettings
            {
                // This id is generated separately from paymentTypeId, so the order's payment does
                // not match this setting.
                PaymentTypeId = TestHelper.Fixture.Create<Guid>(),
                ViewMode = viewMode,
            }
        };

        pluginConfiguration.Terminals.Add(mainTerminal);

        QueueContext queueContext = CreateQueueContext(2, 4);
        OrderContext orderContext = new OrderContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(),
            OrderStatus.New,
            KitchenOrderState.Queued,
            TestHelper.Fixture.Create<string>(),
            true,
            false,
            new[] { paymentTypeId },
            TestHelper.Fixture.Create<Guid>(),
            KitchenOrderProcessingStatus.WaitingForPreparation,
            new[] { CreateDefaulOrderItem() },
            null);

        EventContext eventContext = CreateEventContext();
        BumpContext bumpContext = CreateBumpContext();

        TerminalRouter terminalRouter = SetupTerminalRouter(pluginConfiguration);
        var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
        TerminalRoutingContext terminalRoutingContext = result.Item5;
        // When no PaymentSettings entry matches the order's payments, the routing entry is still
        // produced, but its ViewMode stays null.
        terminalRoutingContext.TerminalsRouting.First().ViewMode.Should().BeNull();
    }

    /// <summary>
    /// The terminal has an empty payment settings list while the order carries one payment, so no
    /// view mode can be chosen.
    /// </summary>
    [Fact]
    public void Route_TerminalHasNoPaymentsSettings_ReturnsNullPaymentViewMode()
    {
        PluginConfiguration pluginConfiguration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());

        Terminal mainTerminal = ModelsHelper.CreateEmptyTerminal();
        mainTerminal.OrdersPredicate = CreateOrderPredicate();
        mainTerminal.MainItemsPredicates = new List<MainItemsPredicate>();
        mainTerminal.ShowEmptyOrders = true;
        mainTerminal.IsActive = true;
        // An empty list, not null, is used here, so this covers the case of no entries to match
        // against.
        mainTerminal.DisplayOrdersByPayment = new List<PaymentSettings>();

        pluginConfiguration.Terminals.Add(mainTerminal);

        QueueContext queueContext = CreateQueueContext(2, 4);
        OrderContext orderContext = new OrderContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(),
            OrderStatus.New,
            KitchenOrderState.Queued,
            TestHelper.Fixture.Create<string>(),
            true,
            false,
            new[] { TestHelper.Fixture.Create<Guid>() },
            TestHelper.Fixture.Create<Guid>(),
            KitchenOrderProcessingStatus.WaitingForPreparation,
            new[] { CreateDefaulOrderItem() },
            null);
        EventContext eventContext = CreateEventContext();
        BumpContext bumpContext = CreateBumpContext();

        TerminalRouter terminalRouter = SetupTerminalRouter(pluginConfiguration);
        var result = terminalRouter.Route(eventContext, bumpContext, orderContext, queueContext);
        TerminalRoutingContext terminalRoutingContext = result.Item5;
        // With no payment settings at all, the first routing entry still exists and its ViewMode
        // is null.
        terminalRoutingContext.TerminalsRouting.First().ViewMode.Should().BeNull();
    }
}
