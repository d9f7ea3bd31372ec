/*
 * Contract for reading an order item slip by kitchen order item id and terminal code, and
 * upserting one.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

public interface IOrderItemSlipRepository
{
    OrderItemSlip Get(Guid kitchenOrderItemId, string terminalCode);

    void Upsert(OrderItemSlip printedItemData);
}
