/*
 * Wraps a fixed set of queues as an IBalanceResult. Its selected queues are always those queues,
 * and it never reports new items. Merging keeps this instance, and the queue load counts the
 * queues by code through TestQueueLoadResult.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests;

/// <summary>
/// Минимальная реализация IBalanceResult для тестов, которым не нужен полный BalanceResult.
/// Подходит для тестов с «пустыми» очередями при фильтрации уже-в-работе айтемов.
/// </summary>
internal sealed class TestBalanceResult(IReadOnlyCollection<QueueByQueueType> queues) : IBalanceResult {
    /// <summary>
    /// Single-queue overload that forwards a one-element array to the primary constructor.
    /// </summary>
    public TestBalanceResult(QueueByQueueType single) : this(new[] { single }) { }

    public IReadOnlyCollection<QueueByQueueType> Queues { get; } = queues;

    public bool IsOrderBalancingFinished { get; set; }

    public IReadOnlyCollection<QueueByQueueType> GetSelectedQueuesByQueueType() => Queues;

    public bool AnyNewItemsToBalance(IReadOnlyCollection<KitchenOrderItem> kitchenItems) => false;

    public IReadOnlyCollection<KitchenOrderItem> GetNewItems(Models.Context.OrderContext orderContext) => [];

    /// <summary>
    /// Ignores the other result and returns this, so merging never adds queues.
    /// </summary>
    public IBalanceResult Merge(IBalanceResult another) => this;
    
    public Models.Balancer.QueueLoadResult.IQueueLoadResult GetQueueLoadResult() {
        return new TestQueueLoadResult(Queues);
    }
}
