/*
 * Immutable routing decision for one terminal: the next order state, a view mode, the per-item
 * routing and an offline flag. A null item list becomes an empty array, so OrderItemsRouting is
 * never null.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;

public sealed class TerminalRoutingInfo
{
    public string TerminalCode { get; }

    public KitchenOrderState? NextOrderStatus { get; }

    public string ViewMode { get; }

    public IReadOnlyCollection<OrderItemRoutingInfo> OrderItemsRouting { get; }

    public bool IsOffline { get; }

    public TerminalRoutingInfo(string terminalCode, KitchenOrderState? nextOrderStatus, string viewMode,
        IReadOnlyCollection<OrderItemRoutingInfo> orderItemsRouting = null, bool isOffline = false)
    {
        TerminalCode = terminalCode;
        NextOrderStatus = nextOrderStatus;
        ViewMode = viewMode;
        OrderItemsRouting = orderItemsRouting ?? Array.Empty<OrderItemRoutingInfo>();
        IsOffline = isOffline;
    }
}
