/*
 * Immutable snapshot of one kitchen order item: product, cooking place, processing status, amount
 * and modifier flags, all fixed by the constructor.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

public sealed class KitchenOrderItem
{
    public Guid Id { get; }

    public Guid? ParentId { get; }

    public string ProductName { get; }

    public Guid ProductId { get; }

    public KitchenOrderItemProcessingStatus ProcessingStatus { get; }

    public Guid CookingPlaceId { get; }

    public decimal Amount { get; }

    public bool Deleted { get; }

    public bool IsModifier { get; }

    public bool AmountIndependentOfParentAmount { get; }

    /// <summary>
    /// This flag only matters for modifiers. A modifier is visible only when it is set, while a
    /// non-modifier is visible regardless.
    /// </summary>
    public bool IsSeparate { get; }

    /// <summary>
    /// Позиция показывается отдельно: блюдо или отдельный модификатор.
    /// </summary>
    public bool IsVisible => !IsModifier || IsSeparate;

    /// <summary>
    /// kitchenParentId is stored as ParentId and amountIndependent as
    /// AmountIndependentOfParentAmount. No argument is checked, so null names or empty ids pass
    /// through unchanged.
    /// </summary>
    public KitchenOrderItem(Guid id, Guid? kitchenParentId, string productName, Guid productId,
        KitchenOrderItemProcessingStatus processingStatus, Guid cookingPlaceId, decimal amount, bool deleted,
        bool isModifier, bool amountIndependent, bool isSeparate)
    {
        Id = id;
        ParentId = kitchenParentId;
        ProductName = productName;
        ProductId = productId;
        ProcessingStatus = processingStatus;
        CookingPlaceId = cookingPlaceId;
        Amount = amount;
        Deleted = deleted;
        IsModifier = isModifier;
        AmountIndependentOfParentAmount = amountIndependent;
        IsSeparate = isSeparate;
    }
}
