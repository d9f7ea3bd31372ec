/*
 * Contract for storing a balance result and reading it back by kitchen order id.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

public interface IBalanceResultRepository
{
    void AddOrUpdate(BalanceResult balanceResult);

    BalanceResult Get(Guid kitchenOrderId);
}
