/*
 * Contract for recording order and order-item history, reading both back per order id, and
 * fetching recent order history for a terminal code, with a requested order count.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

public interface IHistoryRepository
{
    OrderHistory[] GetOrderHistory(Guid orderId);

    OrderItemHistory[] GetOrderItemsHistory(Guid orderId);

    void Add(OrderHistory orderChangeRecord);

    void AddMany(IEnumerable<OrderItemHistory> orderItemChangeRecords);

    OrderHistory[] GetTerminalLastOrdersData(string terminalCode, int ordersCount);
}
