/*
 * Immutable condition on an order item: a production place id plus optional preparation and next
 * statuses, where null leaves that status unset. ProductionPlaceCode holds a Guid, not a number.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing.Predicates;

internal sealed class OrderItemPredicate
{
    public Guid ProductionPlaceCode { get; }

    public KitchenOrderItemProcessingStatus? PreparationStatus { get; }

    public KitchenOrderItemProcessingStatus? NextStatus { get; }

    public OrderItemPredicate(Guid productionPlaceCode, KitchenOrderItemProcessingStatus? preparationStatus,
        KitchenOrderItemProcessingStatus? nextStatus)
    {
        ProductionPlaceCode = productionPlaceCode;
        PreparationStatus = preparationStatus;
        NextStatus = nextStatus;
    }
}
