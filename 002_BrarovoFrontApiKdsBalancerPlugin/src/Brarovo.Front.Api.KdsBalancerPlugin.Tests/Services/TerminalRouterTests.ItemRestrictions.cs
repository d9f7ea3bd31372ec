/*
 * Tests how TerminalRouter.Route applies a terminal's MainItemsPredicates to decide which order
 * items get routing entries. The rules checked are production place, preparation status, and a
 * preparation status held in deleted-item info. Each test builds an empty plugin configuration
 * with one active terminal whose order predicate bumps to "READY_FOR_COOKING". It wraps a single
 * KitchenOrderItem in an OrderContext, routes it with a router from SetupTerminalRouter, and reads
 * the fifth element of the returned tuple. The tests then check whether the first terminal's
 * OrderItemsRouting holds an entry whose ItemId equals the item's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AutoFixture;

using FluentAssertions;

using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;

using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalRouterTests
{
    /// <summary>
    /// The predicate sets only ProductionPlaceCode, copied from the item's CookingPlaceId, so a
    /// routing entry must appear when the place matches and no preparation status is required.
    /// </summary>
    [Fact]
    public void Route_ProductionPlaceRestriction_ItemHasSuitableProductionPlace_ReturnRoutingForItem()
    {
        // Arrange item
        var orderItem = CreateDefaulOrderItem();

        // Arrange config
        var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        // The terminal starts empty, so only the fields set below affect routing for this test.
        var terminal = ModelsHelper.CreateEmptyTerminal();
        terminal.OrdersPredicate = CreateOrderPredicate();
        terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
        // A single predicate whose ProductionPlaceCode equals the item's CookingPlaceId is the
        // only item-level rule here.
        terminal.MainItemsPredicates = new List<Models.Dto.Config.MainItemsPredicate>
        {
            new Models.Dto.Config.MainItemsPredicate
            {
                ProductionPlaceCode = orderItem.CookingPlaceId,
            },
        };
        // ShowEmptyOrders and IsActive are both set, and this is the only terminal added. The
        // assertion reads TerminalsRouting.First(), which throws if that list is empty.
        terminal.ShowEmptyOrders = true;
        terminal.IsActive = true;
        configuration.Terminals.Add(terminal);

        // Arrange
        var queue = CreateQueueContext(new[] { 2, 4 });
        // The arguments are positional: random identifiers and strings from the shared AutoFixture
        // fixture, default enum values, and a one-element item array. The final null means no
        // deleted-item records, unlike the last test, which passes one.
        var order = new OrderContext(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<int>(TestHelper.Fixture),
            default(Data.Orders.OrderStatus),
            default(Models.Enums.KitchenOrderState),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            true,
            false,
            new[] { AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture) },
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            default(KitchenOrderProcessingStatus),
            new[] { orderItem},
            null);

        var eventContext = CreateEventContext();

        var bumpContext = CreateBumpContext();
        // The router is built from this configuration, so every terminal rule above is in effect
        // during Route.
        var terminalRouter = SetupTerminalRouter(configuration);

        // Act
        var result = terminalRouter.Route(eventContext, bumpContext, order, queue).Item5;

        // Assert
        var orderItemRouting = result.TerminalsRouting.First().OrderItemsRouting.FirstOrDefault(i => i.ItemId == orderItem.Id);
        // FirstOrDefault gives null when no entry has this ItemId, so this passes only if the item
        // was routed to the terminal.
        orderItemRouting.Should().NotBeNull();
    }

    /// <summary>
    /// The item's fifth constructor argument, its preparation status, is left at default, while the
    /// predicate requires "COMPLETED". The place matches but the status does not, so no item
    /// routing is expected.
    /// </summary>
    [Fact]
    public void Route_PreparationStatusRestriction_ItemHasNotSuitablePreparationStatus_DoNotReturnRoutingForItem()
    {
        // Arrange item
        var orderItem = new KitchenOrderItem(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid?>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            default,
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            1,
            false,
            false,
            false,
            false);

        // Arrange config
        var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        var terminal = ModelsHelper.CreateEmptyTerminal();
        terminal.OrdersPredicate = CreateOrderPredicate();
        terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
        terminal.MainItemsPredicates = new List<Models.Dto.Config.MainItemsPredicate>
        {
            new Models.Dto.Config.MainItemsPredicate
            {
                // The place alone would match, as in the first test, so any missing routing here
                // comes from the added PreparationStatusCode.
                ProductionPlaceCode = orderItem.CookingPlaceId,
                PreparationStatusCode = "COMPLETED",
            },
        };
        terminal.ShowEmptyOrders = true;
        terminal.IsActive = true;
        configuration.Terminals.Add(terminal);

        // Arrange
        var queue = CreateQueueContext(new[] { 2, 4 });
        var order = new OrderContext(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<int>(TestHelper.Fixture),
            default(Data.Orders.OrderStatus),
            default(Models.Enums.KitchenOrderState),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            true,
            false,
            new[] { AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture) },
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            default(KitchenOrderProcessingStatus),
            new[] { orderItem },
            null);

        var eventContext = CreateEventContext();

        // The event and bump contexts come from the same factory calls in every test, so only the
        // item, the predicate and the deleted-item info change from case to case.
        var bumpContext = CreateBumpContext();
        var terminalRouter = SetupTerminalRouter(configuration);

        // Act
        var result = terminalRouter.Route(eventContext, bumpContext, order, queue).Item5;

        // Assert
        result.TerminalsRouting.First().OrderItemsRouting.Should().BeEmpty();
    }

    /// <summary>
    /// Same layout as the previous test, but the item's status comes from KitchenStatusHelper for
    /// the same "READY_FOR_COOKING" string the predicate uses, so place and status both match.
    /// </summary>
    [Fact]
    public void Route_PreparationStatusRestriction_ItemHasSuitablePreparationStatus_ReturnRoutingForItem()
    {
        // Arrange item
        var readyForCookingStatus = "READY_FOR_COOKING";
        // GetPreparationItemStatusCode returns a nullable value. If the string were not a known
        // code, the null-forgiving "!" would not stop .Value from throwing, and the test would
        // fail during arrange rather than at the assertion.
        var orderItem = new KitchenOrderItem(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid?>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            KitchenStatusHelper.GetPreparationItemStatusCode(readyForCookingStatus)!.Value,
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            1,
            false,
            false,
            false, 
            false);

        // Arrange config
        var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        var terminal = ModelsHelper.CreateEmptyTerminal();
        terminal.OrdersPredicate = CreateOrderPredicate();
        terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
        terminal.MainItemsPredicates = new List<Models.Dto.Config.MainItemsPredicate>
        {
            new Models.Dto.Config.MainItemsPredicate
            {
                // Both predicate fields match the item: the place by copying CookingPlaceId, the
                // status by sharing the readyForCookingStatus string.
                ProductionPlaceCode = orderItem.CookingPlaceId,
                PreparationStatusCode = readyForCookingStatus,
            },
        };
        terminal.ShowEmptyOrders = true;
        terminal.IsActive = true;
        configuration.Terminals.Add(terminal);

        // Arrange
        var queue = CreateQueueContext(new[] { 2, 4 });
        var order = new OrderContext(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<int>(TestHelper.Fixture),
            default(Data.Orders.OrderStatus),
            default(Models.Enums.KitchenOrderState),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            true,
            false,
            new[] { AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture) },
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            default(KitchenOrderProcessingStatus),
            new[] { orderItem },
            null);

        var eventContext = CreateEventContext();

        var bumpContext = CreateBumpContext();
        var terminalRouter = SetupTerminalRouter(configuration);

        // Act
        var result = terminalRouter.Route(eventContext, bumpContext, order, queue).Item5;

        // Assert
        var orderItemRouting = result.TerminalsRouting.First().OrderItemsRouting.FirstOrDefault(i => i.ItemId == orderItem.Id);
        orderItemRouting.Should().NotBeNull();
    }

    /// <summary>
    /// The item's own preparation status is default, which failed the "COMPLETED" rule in the
    /// second test. Here the order also carries a DeletedKitchenItem for the same item Id with
    /// status "COMPLETED", and routing is still expected. This shows Route takes the status from
    /// the deleted-item record when one exists for the item.
    /// </summary>
    [Fact]
    public void Route_PreparationStatusRestriction_ItemHasSuitablePreparationStatusInDeletedInfo_ReturnRoutingForItem()
    {
        // Arrange item
        var completedPreparationStatusCode = "COMPLETED";
        // Unlike the other tests, the first boolean constructor argument is true here. All other
        // arguments follow the second test's pattern, including the default status.
        var orderItem = new KitchenOrderItem(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid?>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            default,
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            1,
            true,
            false,
            false, 
            false);

        // Arrange config
        var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        var terminal = ModelsHelper.CreateEmptyTerminal();
        terminal.OrdersPredicate = CreateOrderPredicate();
        terminal.OrdersPredicate.BumpToStatusCode = "READY_FOR_COOKING";
        terminal.MainItemsPredicates = new List<Models.Dto.Config.MainItemsPredicate>
        {
            new Models.Dto.Config.MainItemsPredicate
            {
                // The predicate asks for "COMPLETED", which only the deleted-item record supplies.
                // Without that record this would match the second test and route nothing.
                ProductionPlaceCode = orderItem.CookingPlaceId,
                PreparationStatusCode = completedPreparationStatusCode,
            },
        };
        terminal.ShowEmptyOrders = true;
        terminal.IsActive = true;
        configuration.Terminals.Add(terminal);

        // Arrange
        var queue = CreateQueueContext(new[] { 2, 4 });
        // This is the only OrderContext with a non-null last argument. Its single
        // DeletedKitchenItem is linked to the item by orderItem.Id and carries the status code
        // resolved from "COMPLETED".
        var order = new OrderContext(
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            AutoFixture.SpecimenFactory.Create<int>(TestHelper.Fixture),
            default(Data.Orders.OrderStatus),
            default(Models.Enums.KitchenOrderState),
            AutoFixture.SpecimenFactory.Create<string>(TestHelper.Fixture),
            true,
            false,
            new[] { AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture) },
            AutoFixture.SpecimenFactory.Create<Guid>(TestHelper.Fixture),
            default(KitchenOrderProcessingStatus),
            new[] { orderItem },
            new[]
            {
                new DeletedKitchenItem(orderItem.Id, KitchenStatusHelper.GetPreparationItemStatusCode(completedPreparationStatusCode)!.Value)
            });

        var eventContext = CreateEventContext();

        var bumpContext = CreateBumpContext();
        var terminalRouter = SetupTerminalRouter(configuration);

        // Act
        var result = terminalRouter.Route(eventContext, bumpContext, order, queue).Item5;

        // Assert
        var orderItemRouting = result.TerminalsRouting.First().OrderItemsRouting.FirstOrDefault(i => i.ItemId == orderItem.Id);
        // A non-null entry confirms the status from the deleted-item record satisfied the
        // predicate, even though the item's own status did not.
        orderItemRouting.Should().NotBeNull();
    }
}
