/*
 * Slip record keyed by order item and terminal code, with an item hash and creation time.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class OrderItemSlip
{
    public const string TableName = "\"OrderItemSlip\"";

    public Guid OrderItemId { get; set; }

    public string TerminalCode { get; set; }

    public string ItemHash { get; set; }

    public DateTime DateCreated { get; set; }
}
