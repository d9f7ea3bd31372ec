/*
 * Contract for persisting per-order terminal routings: add one or many, update a batch, load an
 * order's routings with item routing, check whether any exist, and remove them by order id.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

public interface IRoutingRepository
{
    void Add(OrderTerminalRouting orderTerminalRouting);

    OrderTerminalRouting[] GetWithItemsRouting(Guid orderId);

    void Update(IEnumerable<OrderTerminalRouting> orderTerminalRoutings);

    void AddMany(IEnumerable<OrderTerminalRouting> orderTerminalRoutings);

    void Remove(Guid orderId);

    bool HasAny(Guid orderId);
}
