/*
 * Immutable pair of a deleted kitchen item's identifier and the processing status it had.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

public sealed class DeletedKitchenItem
{
    public Guid ItemId { get; }

    public KitchenOrderItemProcessingStatus ProcessingStatus { get; }

    public DeletedKitchenItem(Guid itemId, KitchenOrderItemProcessingStatus processingStatus)
    {
        ItemId = itemId;
        ProcessingStatus = processingStatus;
    }
}
