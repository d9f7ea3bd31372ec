/*
 * One order state event at a terminal. Date is the event time the caller supplies, while
 * DateCreated is the local time the row was built. ClearOldData uses DateCreated, so an event that
 * happened long ago is kept for the full history depth after it was recorded. The constructor is
 * private, so Create is the way to build a row in code.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class OrderHistory
{
    public const string TableName = "\"OrderHistory\"";

    public Guid Id { get; private set; }

    public Guid OrderId { get; private set; }

    public string TerminalCode { get; private set; }

    public KitchenOrderState State { get; private set; }

    public DateTime Date { get; private set; }

    public DateTime DateCreated { get; set; }

    private OrderHistory()
    {
    }

    public static OrderHistory Create(Guid eventId, Guid orderId, string terminalCode, KitchenOrderState state,
        DateTime updateTime)
    {
        return new OrderHistory
        {
            Id = eventId,
            OrderId = orderId,
            TerminalCode = terminalCode,
            State = state,
            Date = updateTime,
            DateCreated = DateTime.Now
        };
    }
}
