/*
 * Routing of one order to one terminal, with an optional next order state and a view mode. Create
 * stamps DateCreated with local time and starts an empty item routing list. ItemRouting is not a
 * column, because QueryHelpers skips enumerable properties. Its entries are separate
 * OrderItemRouting rows that point back through OrderTerminalRoutingId and are removed by cascade
 * when this row is deleted.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class OrderTerminalRouting
{
    public const string TableName = "\"OrderTerminalRouting\"";

    public Guid Id { get; private set; }

    public Guid OrderId { get; private set; }

    public string TerminalCode { get; private set; }

    public KitchenOrderState? NextOrderStatus { get; private set; }

    public string ViewMode { get; private set; }

    public DateTime DateCreated { get; set; }

    public List<OrderItemRouting> ItemRouting { get; private set; }

    private OrderTerminalRouting()
    {
    }

    public static OrderTerminalRouting Create(Guid id, Guid orderId, string terminalCode,
        KitchenOrderState? nextOrderStatus, string viewMode)
    {
        return new OrderTerminalRouting
        {
            Id = id,
            OrderId = orderId,
            TerminalCode = terminalCode,
            NextOrderStatus = nextOrderStatus,
            ViewMode = viewMode,
            DateCreated = DateTime.Now,
            ItemRouting = new List<OrderItemRouting>()
        };
    }

    public void AddItemRouting(OrderItemRouting itemRouting)
    {
        // The list can be null on instances built through the private constructor without Create,
        // so it is created on first use.
        ItemRouting ??= new List<OrderItemRouting>();
        ItemRouting.Add(itemRouting);
    }

    public void SetOrderItemRouting(List<OrderItemRouting> itemRouting) => ItemRouting = itemRouting;

    /// <summary>
    /// Null clears the next order state; it is written as NULL.
    /// </summary>
    public void UpdateStatus(KitchenOrderState? nextOrderStatus) => NextOrderStatus = nextOrderStatus;
}
