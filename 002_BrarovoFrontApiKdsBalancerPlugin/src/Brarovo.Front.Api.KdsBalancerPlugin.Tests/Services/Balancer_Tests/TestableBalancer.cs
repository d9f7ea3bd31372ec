using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests;

/// <summary>
/// Тестовый наследник Balancer.
/// Открывает protected-методы для тестирования,
/// чтобы не засорять основной код public-обёртками.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming", Justification = "In this project a nonstandard naming convention is adopted")]
internal class TestableBalancer : KdsBalancerPlugin.Services.Balancer
{
    public TestableBalancer(
        IPluginLogger logger,
        IConfigurationManager configurationManager,
        IBalanceResultRepository balanceResultRepository
    ) : base(logger, configurationManager, balanceResultRepository) {
        // Field names are matched as strings; after a rename GetField returns null and the
        // constructor throws. The dictionary instance itself is kept, so later reads see the base
        // class's live state unless the base replaces the field.
        Exposed_QueueLoadByQueueCodeMap = (ConcurrentDictionary<int, int>)typeof(KdsBalancerPlugin.Services.Balancer).GetField(
            "QueueLoadByQueueCodeMap",
            BindingFlags.Instance | BindingFlags.NonPublic
        )!.GetValue(this)!;

        // The same by-name lookup, for cached balance results keyed by kitchen order id.
        Exposed_BalanceResultByKitchenOrderIdMap = (ConcurrentDictionary<Guid, IBalanceResult>)typeof(KdsBalancerPlugin.Services.Balancer).GetField(
            "BalanceResultByKitchenOrderIdMap",
            BindingFlags.Instance | BindingFlags.NonPublic
        )!.GetValue(this)!;
    }

    /// <summary>
    /// Доступ к непубличному полю QueueLoadByQueueCodeMap через рефлексию.
    /// </summary>
    public ConcurrentDictionary<int, int> Exposed_QueueLoadByQueueCodeMap { get; }

    /// <summary>
    /// Доступ к непубличному полю BalanceResultByKitchenOrderIdMap через рефлексию.
    /// </summary>
    public ConcurrentDictionary<Guid, IBalanceResult> Exposed_BalanceResultByKitchenOrderIdMap { get; }

    /// <summary>
    /// Делегат статического OrderIsClosed.
    /// </summary>
    public bool Exposed_OrderIsClosed(OrderStatus orderStatus) {
        return OrderIsClosed(orderStatus);
    }
    
    /// <summary>
    /// Делегат IsItemFinished.
    /// </summary>
    public bool Exposed_IsItemFinished(KitchenOrderItemInfo kitchenItem) {
        return IsItemFinished(kitchenItem);
    }
    
    /// <summary>
    /// Делегат GetMinimumLoadedQueue.
    /// </summary>
    public QueueData Exposed_GetMinimumLoadedQueue(AvailableQueuesByType availableQueuesByType, BalanceDataSnapshot balanceDataSnapshot) {
        return GetMinimumLoadedQueue(availableQueuesByType, balanceDataSnapshot);
    }

    /// <summary>
    /// Делегат IncrementQueueLoad.
    /// </summary>
    public void Exposed_IncrementQueueLoad(Queue queue) {
        // Load is keyed by queue code, so only Code of the passed queue is used.
        IncrementQueueLoad(queue.Code);
    }

    /// <summary>
    /// Делегат DecrementQueueLoad.
    /// </summary>
    public void Exposed_DecrementQueueLoad(Queue queue) {
        DecrementQueueLoad(queue.Code);
    }
    
    /// <summary>
    /// Делегат BalanceItemsByCurrentQueueLoad.
    /// </summary>
    public IBalanceResult Exposed_BalanceItemsByCurrentQueueLoad(
        IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> kitchenItemBalanceInfos,
        BalanceDataSnapshot balanceDataSnapshot
    ) {
        // Virtual dispatch reaches the override in this class, which returns null, so the base
        // implementation does not run here.
        return BalanceItemsByCurrentQueueLoad(kitchenItemBalanceInfos, balanceDataSnapshot);
    }

    /// <summary>
    /// Возвращает текущую нагрузку очереди из QueueLoadByQueueCodeMap или null, если данных по очереди нет.
    /// </summary>
    public int? ExposedGetQueueLoad(int queueCode) {
        // Null means the queue code has no entry, which keeps a missing queue apart from a load of
        // 0.
        return Exposed_QueueLoadByQueueCodeMap.TryGetValue(queueCode, out var load) ? load : null;
    }
    
    /// <summary>
    /// Проверяет, находится ли указанный результат балансировки заказа в кеше балансировок.
    /// </summary>
    /// <param name="kitchenOrderId">Идентификатор кухонного заказа, для которого нужно выполнить проверку.</param>
    /// <returns>Возвращает значение true, если результат балансировки для указанного заказа есть в кеше; иначе — false.</returns>
    public bool Exposed_HasCachedResult(Guid kitchenOrderId) {
        return Exposed_BalanceResultByKitchenOrderIdMap.ContainsKey(kitchenOrderId);
    }

    #region Unsafe Protected Methods

    /// <summary>
    /// These stubs return null or do nothing, so base code that reaches them never updates order
    /// balance state or clears closed-order data in tests using this class.
    /// </summary>
    protected override IBalanceResult? UpdateOrderBalanceState(OrderContext orderContext, IBalanceResult? previousBalanceResult, Guid correlationId) {
        return null;
    }
    
    protected override IBalanceResult? BalanceItemsByCurrentQueueLoad(IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> itemBalanceInfos, BalanceDataSnapshot balanceDataSnapshot) {
        return null;
    }

    protected override void ClearClosedOrderBalanceDataInternal(Guid kitchenOrderId, Guid correlationId, IBalanceResult? previousBalanceResult) {
        
    }
    #endregion
}
