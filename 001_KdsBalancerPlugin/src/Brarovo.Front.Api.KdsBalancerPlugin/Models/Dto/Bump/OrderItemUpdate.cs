/*
 * Immutable pair of an order item id and its new processing status, both set only through the
 * constructor.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;

public sealed class OrderItemUpdate
{
    public Guid ItemId { get; }

    public KitchenOrderItemProcessingStatus UpdatedStatus { get; }

    public OrderItemUpdate(Guid itemId, KitchenOrderItemProcessingStatus updatedStatus)
    {
        ItemId = itemId;
        UpdatedStatus = updatedStatus;
    }
}
