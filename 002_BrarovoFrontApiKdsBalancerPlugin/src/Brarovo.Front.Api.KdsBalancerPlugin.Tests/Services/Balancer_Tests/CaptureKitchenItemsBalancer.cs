using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests;

/// <summary>
/// Balancer-наследник, который захватывает kitchenItemBalanceInfos,
/// переданные в BalanceItemsByCurrentQueueLoad, и возвращает заглушечный результат
/// с пустым списком queues. Используется в тестах фильтра «уже в работе».
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming", Justification = "In this project a nonstandard naming convention is adopted")]
internal class CaptureKitchenItemsBalancer(
    IPluginLogger logger,
    IConfigurationManager configurationManager,
    IBalanceResultRepository balanceResultRepository
) : TestableBalancer(logger, configurationManager, balanceResultRepository) {
    public List<KitchenOrderItemPreliminaryBalanceInfo> CapturedItems { get; } = [];

    protected override IBalanceResult? BalanceItemsByCurrentQueueLoad(
        IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> infos,
        BalanceDataSnapshot balanceDataSnapshot
    ) {
        CapturedItems.AddRange(infos);
        return new TestBalanceResult([]);
    }
}

/// <summary>
/// Минимальная реализация IBalanceResult для тестов, которым не нужен полный BalanceResult.
/// Подходит для тестов с «пустыми» очередями при фильтрации уже-в-работе айтемов.
/// </summary>
internal sealed class TestBalanceResult(IReadOnlyCollection<QueueByQueueType> queues) : IBalanceResult {
    public TestBalanceResult(QueueByQueueType single) : this(new[] { single }) { }

    public IReadOnlyCollection<QueueByQueueType> Queues { get; } = queues;

    public bool IsOrderBalancingFinished { get; set; }

    public IReadOnlyCollection<QueueByQueueType> GetSelectedQueuesByQueueType() => Queues;

    public bool AnyNewItemsToBalance(IReadOnlyCollection<KitchenOrderItem> kitchenItems) => false;

    public IReadOnlyCollection<KitchenOrderItem> GetNewItems(Models.Context.OrderContext orderContext) => [];

    public IBalanceResult Merge(IBalanceResult another) => this;
    
    public Models.Balancer.QueueLoadResult.IQueueLoadResult GetQueueLoadResult() {
        return new TestQueueLoadResult(Queues);
    }
}

internal sealed class TestQueueLoadResult : Models.Balancer.QueueLoadResult.IQueueLoadResult {
    public Dictionary<int, int> QueueLoadByCode { get; }

    public TestQueueLoadResult(IReadOnlyCollection<QueueByQueueType> queues) {
        QueueLoadByCode = new Dictionary<int, int>();
        foreach (var queue in queues) {
            var code = queue.QueueData.Queue.Code;
            if (QueueLoadByCode.TryGetValue(code, out var current)) {
                QueueLoadByCode[code] = current + 1;
            } else {
                QueueLoadByCode[code] = 1;
            }
        }
    }
}
