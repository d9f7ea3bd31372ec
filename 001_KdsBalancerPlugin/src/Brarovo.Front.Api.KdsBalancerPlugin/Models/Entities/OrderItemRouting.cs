/*
 * Routing of one kitchen order item under one terminal routing. Id is the item's id, not a row id,
 * so the table key is the pair of Id and OrderTerminalRoutingId: the same item may be routed to
 * several terminals. A null NextItemStatus is stored as NULL. Deleting the parent terminal routing
 * cascades to these rows.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class OrderItemRouting
{
    public const string TableName = "\"OrderItemRouting\"";

    /// <summary>
    /// Идентификатор позиции кухонного заказа.
    /// </summary>
    public Guid Id { get; private set; }

    public Guid OrderTerminalRoutingId { get; private set; }

    public KitchenOrderItemProcessingStatus? NextItemStatus { get; private set; }

    public DateTime DateCreated { get; set; }

    private OrderItemRouting()
    {
    }

    public static OrderItemRouting Create(Guid itemId, Guid orderTerminalRoutingId,
        KitchenOrderItemProcessingStatus? nextItemStatus)
    {
        return new OrderItemRouting
        {
            Id = itemId,
            OrderTerminalRoutingId = orderTerminalRoutingId,
            NextItemStatus = nextItemStatus,
            DateCreated = DateTime.Now
        };
    }

    public void UpdateStatus(KitchenOrderItemProcessingStatus? nextItemStatus) => NextItemStatus = nextItemStatus;
}
