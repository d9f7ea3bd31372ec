/*
 * One processing status event for an item at a terminal, keyed by its own event Id and holding
 * both order and item ids. Date holds the caller's event time and DateCreated the local build
 * time. Only DateCreated is used by ClearOldData. The constructor is private, so rows built in
 * code come from Create.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class OrderItemHistory
{
    public const string TableName = "\"OrderItemHistory\"";

    public Guid Id { get; private set; }

    public Guid OrderId { get; private set; }

    public Guid ItemId { get; private set; }

    public string TerminalCode { get; private set; }

    public KitchenOrderItemProcessingStatus State { get; private set; }

    public DateTime Date { get; private set; }

    public DateTime DateCreated { get; set; }

    private OrderItemHistory()
    {
    }

    public static OrderItemHistory Create(Guid eventId, Guid orderId, Guid itemId, string terminalCode,
        KitchenOrderItemProcessingStatus state, DateTime updateTime)
    {
        return new OrderItemHistory
        {
            Id = eventId,
            OrderId = orderId,
            ItemId = itemId,
            TerminalCode = terminalCode,
            State = state,
            Date = updateTime,
            DateCreated = DateTime.Now
        };
    }
}
