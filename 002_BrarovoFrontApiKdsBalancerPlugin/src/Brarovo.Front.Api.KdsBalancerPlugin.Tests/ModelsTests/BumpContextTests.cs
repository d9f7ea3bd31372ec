/*
 * Checks BumpContext's observable behaviour. A fresh context has no order-state or item updates,
 * IsAutomatic follows whether a terminal code was given, and Update stores both the new order
 * state and the item updates. Constructor arguments other than the one under test come from the
 * shared AutoFixture instance, so the tests must hold for arbitrary order ids, flags and codes.
 * Each test rebuilds the no-updates check from NewOrderState and ItemUpdates instead of reading it
 * from the context.
 */
using System;
using AutoFixture;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.ModelsTests;

public sealed class BumpContextTests
{
    [Fact]
    public void CreateNewContext_OrderStateUpdatePropertyIsNull()
    {
        // The constructor takes a Guid, a bool and a terminal code string. The first two are
        // arbitrary here because only the initial update fields are checked.
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());

        context.NewOrderState.Should().BeNull();
    }

    [Fact]
    public void CreateNewContext_ItemsUpdatePropertyIsNull()
    {
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());

        context.ItemUpdates.Should().BeNull();
    }

    [Fact]
    public void CreateNewContext_NullTerminalCode_TerminalCodeIsNull()
    {
        // Passing null checks that the terminal code is stored as given and not replaced by a
        // default.
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            null);

        context.TerminalCode.Should().BeNull();
    }

    [Fact]
    public void CreateNewContext_NullTerminalCode_IsAutoBumpShoulBeTrue()
    {
        // A null terminal code alone marks the bump as automatic, whatever random bool is passed
        // second.
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            null);

        context.IsAutomatic.Should().BeTrue();
    }
    
    [Fact]
    public void CreateNewContext_NotNullTerminalCode_IsAutoBumpShoulBeFalse()
    {
        // AutoFixture never produces a null string, so this is the manual-bump case.
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());

        context.IsAutomatic.Should().BeFalse();
    }

    [Fact]
    public void UpdateKitchenOrderState_ShouldHaveUpdatedState()
    {
        var state = KitchenOrderState.Cooking;
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());

        // Passing an empty array rather than null lets the test assert that ItemUpdates becomes
        // empty, not null as it is on a fresh context.
        context.Update(state, Array.Empty<OrderItemUpdate>());
        
        // The assertion scope collects both failures before reporting, so a wrong state and a
        // wrong item list show up together.
        using var scope = new FluentAssertions.Execution.AssertionScope();
        context.NewOrderState.Should().Be(state);
        context.ItemUpdates.Should().BeEmpty();
    }
    
    [Fact]
    public void UpdateItems_ShouldHaveUpdatedState()
    {
        var state = TestHelper.Fixture.Create<KitchenOrderState>();
        var updates = new[]
        {
            new OrderItemUpdate(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Api.Data.Kitchen.KitchenOrderItemProcessingStatus>())
        };
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());

        context.Update(state, updates);
        
        using var scope = new FluentAssertions.Execution.AssertionScope();
        
        context.NewOrderState.Should().Be(state);
        // BeEquivalentTo compares the updates by content, so this passes whether the context keeps
        // the same array or a copy.
        context.ItemUpdates.Should().BeEquivalentTo(updates);

    }

    [Fact]
    public void ContextWithNotNullOrderStateUpdate_HasNoUpdatesShouldBeFalse()
    {
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());

        context.Update(TestHelper.Fixture.Create<KitchenOrderState>(), Array.Empty<OrderItemUpdate>());

        // This expression recurs in the tests below. It is true only when NewOrderState has no
        // value and ItemUpdates is null or empty. Here the state is set, so it is false.
        var hasNoUpdates = !context.NewOrderState.HasValue && context.ItemUpdates.IsNullOrEmpty();
        
        hasNoUpdates.Should().BeFalse();
    }

    [Fact]
    public void ContextWithNotNullItemsUpdate_HasNoUpdatesShouldBeFalse()
    {
        var updates = new[]
        {
            new OrderItemUpdate(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Api.Data.Kitchen.KitchenOrderItemProcessingStatus>())
        };
        
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());
        
        // With a null order state and one item update, the non-empty list alone must make the
        // no-updates check false.
        context.Update(null, updates);

        var hasNoUpdates = !context.NewOrderState.HasValue && context.ItemUpdates.IsNullOrEmpty();
        
        hasNoUpdates.Should().BeFalse();
    }

    [Fact]
    public void ContextWithNotNullItemsUpdateAndOrderStateUpdate_HasNoUpdatesShouldBeFalse()
    {
        var updates = new[]
        {
            new OrderItemUpdate(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Api.Data.Kitchen.KitchenOrderItemProcessingStatus>())
        };
        
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());
        
        context.Update(TestHelper.Fixture.Create<KitchenOrderState>(), updates);

        var hasNoUpdates = !context.NewOrderState.HasValue && context.ItemUpdates.IsNullOrEmpty();
        
        hasNoUpdates.Should().BeFalse();
    }

    [Fact]
    public void ContextWithNullItemsUpdateAndOrderStateUpdate_HasNoUpdatesShouldBeTrue()
    {
        var context = new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<bool>(),
            TestHelper.Fixture.Create<string>());
        
        // With a null state and an empty array, the test expects IsNullOrEmpty to count the empty
        // array as no updates, so the check is true.
        context.Update(null, Array.Empty<OrderItemUpdate>());
        
        var hasNoUpdates = !context.NewOrderState.HasValue && context.ItemUpdates.IsNullOrEmpty();
        
        hasNoUpdates.Should().BeTrue();
    }
}
