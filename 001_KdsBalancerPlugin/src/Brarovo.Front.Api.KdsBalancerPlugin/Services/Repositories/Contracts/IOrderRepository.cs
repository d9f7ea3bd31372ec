/*
 * Contract for adding and updating orders and for loading one or many orders by id together with
 * their items.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

public interface IOrderRepository
{
    void Add(Order order);

    Order GetOrderWithItems(Guid orderId);

    void Update(Order order);

    Order[] GetOrdersWithItems(IEnumerable<Guid> orderIds);
}
