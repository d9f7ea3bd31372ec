/*
 * Implements a kitchen order product item as a plain data holder that tests fill in through
 * setters. Modifiers are collected by the two AddModifier overloads into private lists. Modifiers
 * and ZeroAmountModifiersData hand out those same lists rather than copies, so items added later
 * still show up through them.
 */
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.DataTransferObjects;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

/// <inheritdoc cref="IKitchenOrderProductItem"/>
internal sealed class KitchenOrderProductItemMock : IKitchenOrderProductItem
{
    /// <summary>
    /// Backing store for Modifiers, filled only by the first AddModifier overload.
    /// ChangeKitchenOrderItemsProcessingStatus in the context mock walks it to update separate
    /// modifiers.
    /// </summary>
    private readonly List<IKitchenOrderModifierItem> _modifiers = new List<IKitchenOrderModifierItem>();
    /// <summary>
    /// Backing store for ZeroAmountModifiersData, filled only by the AddModifier overload that
    /// takes zero-amount modifier data.
    /// </summary>
    private readonly List<IKitchenOrderZeroAmountModifierData> _zeroAmountModifiers = new List<IKitchenOrderZeroAmountModifierData>();

    public decimal Amount { get; set; }

    public IProduct? Product { get; set; }

    public IReadOnlyList<IKitchenOrderModifierItem> Modifiers => _modifiers;

    public IReadOnlyList<IKitchenOrderZeroAmountModifierData> ZeroAmountModifiersData => _zeroAmountModifiers;

    public FoodValue? FoodValue { get; set; }

    public OrderItemCourse Course { get; set; }

    public bool IsCookingStarted { get; set; }

    public DateTime PrintTime { get; set; }

    public DateTime? EstimatedCookingBeginTime { get; set; }

    public DateTime? Processing1BeginTime { get; set; }

    public DateTime? Processing2BeginTime { get; set; }

    public DateTime? Processing3BeginTime { get; set; }

    public DateTime? Processing4BeginTime { get; set; }

    public DateTime? ProcessingCompleteTime { get; set; }

    public DateTime? ServeTime { get; set; }

    public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }

    public TimeSpan? CookingTime { get; set; }

    public IRestaurantSection? Kitchen { get; set; }

    public IProductSize? Size { get; set; }

    public bool Deleted { get; set; }

    public int ServeGroupNumber { get; set; }

    /// <summary>
    /// There is no initializer, so this stays null until a test assigns it, even though the type is
    /// non-nullable.
    /// </summary>
    public IKitchenOrderCookingItemComment Comment { get; set; }

    public Guid BaseOrderItemId { get; set; }

    public Guid Id { get; set; }

    /// <summary>
    /// Serialization does nothing here: no data is written into info.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // NOP
    }

    public void AddModifier(IKitchenOrderModifierItem modifier)
    {
        _modifiers.Add(modifier);
    }

    public void AddModifier(IKitchenOrderZeroAmountModifierData modifier)
    {
        _zeroAmountModifiers.Add(modifier);
    }
}
