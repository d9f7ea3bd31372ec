/*
 * Assigns new visible kitchen order items to the least loaded matching queue and keeps a per-queue
 * load count. The count rises on assignment and falls as items finish or are deleted or their
 * order closes. Balance takes the cached result for the order, lets the subclass refresh item
 * states, and balances only the items that result does not cover against a snapshot of the
 * configuration. It then caches and persists the merged result. On a configuration change,
 * BalanceInfo is updated under _balanceDataLock, load for vanished queues is dropped and cached
 * results that use them are evicted. Subclasses supply the state update and the actual queue
 * choice.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;
using BalanceResultEntity = Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities.BalanceResult;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Распределяет позиции кухонных заказов по очередям приготовления с учётом нагрузки очередей.
/// </summary>
internal abstract class Balancer : IBalancer, IDisposable
{
    private readonly IPluginLogger _logger;
    private readonly IConfigurationManager _configurationManager;
    private readonly IBalanceResultRepository _balanceResultRepository;
    /// <summary>
    /// Guards BalanceInfo, which configuration changes update in place while Balance copies it into
    /// a snapshot.
    /// </summary>
    private readonly object _balanceDataLock = new object();
    /// <summary>
    /// Serializes queue selection and the merge that follows it, so two orders balancing at once
    /// see each other's load increments when choosing the least loaded queue.
    /// </summary>
    private readonly object _queueLoadLock = new object();

    /// <summary>
    /// Нагрузка очередей: код очереди → число назначенных в неё групп или позиций.
    /// </summary>
    protected readonly ConcurrentDictionary<int, int> QueueLoadByQueueCodeMap = new ConcurrentDictionary<int, int>();

    /// <summary>
    /// Результаты балансировки по идентификатору кухонного заказа.
    /// </summary>
    protected readonly ConcurrentDictionary<Guid, IBalanceResult> BalanceResultByKitchenOrderIdMap =
        new ConcurrentDictionary<Guid, IBalanceResult>();

    /// <summary>
    /// Created once from the initial configuration and updated in place afterwards. In the code
    /// here it is read only to build snapshots.
    /// </summary>
    private BalanceData BalanceInfo { get; }

    protected Balancer(IPluginLogger logger, IConfigurationManager configurationManager,
        IBalanceResultRepository balanceResultRepository)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(configurationManager, nameof(configurationManager));
        CheckThat.IsNotNull(balanceResultRepository, nameof(balanceResultRepository));
        _logger = logger;
        _configurationManager = configurationManager;
        _balanceResultRepository = balanceResultRepository;
        // Built from the configuration current at construction. Later changes arrive through the
        // subscription below, which Dispose removes.
        BalanceInfo = BalanceData.Create(configurationManager.GetConfiguration());
        _configurationManager.ConfigurationChanged += OnConfigurationChanged;
    }

    /// <summary>
    /// Выбирает очереди для новых позиций заказа, обновляет состояние ранее распределённых позиций и нагрузку очередей.
    /// </summary>
    public (EventContext, BumpContext, OrderContext, QueueContext) Balance(
        EventContext eventContext, BumpContext bumpContext, OrderContext orderContext)
    {
        var correlationId = eventContext.CorrelationId;
        var kitchenOrderId = orderContext.KitchenOrderId;
        var logPrefix = $"[{correlationId}][{nameof(Balancer)}][{kitchenOrderId}]";
        // For an order seen for the first time, TryGetValue leaves balanceResult null, and the
        // subclass receives null as the previous result.
        BalanceResultByKitchenOrderIdMap.TryGetValue(kitchenOrderId, out var balanceResult);
        balanceResult = UpdateOrderBalanceState(orderContext, balanceResult, correlationId);
        // With no previous result, every visible item counts as new; otherwise the result decides
        // which items it does not yet cover. For example, an order with a dish and a non-separate
        // modifier sends only the dish on the first pass.
        var newItems = balanceResult?.GetNewItems(orderContext)
                       ?? orderContext.KitchenItems.Where(item => item.IsVisible).ToArray();
        if (newItems.Count > 0)
        {
            BalanceDataSnapshot snapshot;
            // Copying under the lock gives the whole batch one consistent view of the
            // configuration, even if a change arrives while the items are being balanced.
            lock (_balanceDataLock)
            {
                snapshot = new BalanceDataSnapshot(BalanceInfo);
            }

            var itemBalanceInfos = newItems
                .Select(item => GetPreliminaryBalanceInfo(item, orderContext.SourceName, snapshot))
                .ToList();
            // If no item has any available queue, the subclass is not called and no queue load
            // changes.
            if (itemBalanceInfos.Any(info => info.CanBeBalanced))
            {
                lock (_queueLoadLock)
                {
                    // Merge can adjust queue loads, so it runs inside the same lock as the
                    // balancing that produced the new result.
                    balanceResult = Merge(balanceResult, BalanceItemsByCurrentQueueLoad(itemBalanceInfos, snapshot));
                }
            }
            else
            {
                _logger.Information($"{logPrefix} No queues for [{newItems.Count}] new items.");
            }
        }

        // Null here means there was no stored result and nothing new was balanced. Nothing is
        // cached or persisted, and routing gets an empty QueueContext.
        if (balanceResult is null)
        {
            return (eventContext, bumpContext, orderContext, QueueContext.Empty);
        }

        // The cache and the repository both receive the merged result. The cache entry is what the
        // next event for this order starts from.
        BalanceResultByKitchenOrderIdMap[kitchenOrderId] = balanceResult;
        _balanceResultRepository.AddOrUpdate(BalanceResultEntity.Create(kitchenOrderId, balanceResult));
        var queueContext = CreateQueueContext(balanceResult);
        _logger.Information($"{logPrefix} Selected queues: [{string.Join("; ", queueContext.QueuesByQueueTypes)}].");
        return (eventContext, bumpContext, orderContext, queueContext);
    }

    /// <summary>
    /// Снимает нагрузку закрытого заказа с очередей, когда его обработка завершена.
    /// </summary>
    public void ClearClosedOrderBalanceData(Guid kitchenOrderId, Guid correlationId)
    {
        // A missing entry passes null, and the base implementation then does nothing.
        BalanceResultByKitchenOrderIdMap.TryGetValue(kitchenOrderId, out var balanceResult);
        _logger.Information($"[{correlationId}][{nameof(Balancer)}][{kitchenOrderId}] Order processing is finished, release its queues.");
        ClearClosedOrderBalanceDataInternal(kitchenOrderId, correlationId, balanceResult);
    }

    public void Dispose()
    {
        _configurationManager.ConfigurationChanged -= OnConfigurationChanged;
    }

    /// <summary>
    /// Deleted orders are treated the same as closed ones.
    /// </summary>
    protected static bool OrderIsClosed(OrderStatus orderStatus) =>
        orderStatus == OrderStatus.Closed || orderStatus == OrderStatus.Deleted;

    protected bool IsItemFinished(KitchenOrderItemInfo kitchenItem) => kitchenItem.IsFinished;

    /// <summary>
    /// Возвращает наименее загруженную очередь из доступных.
    /// </summary>
    protected QueueData GetMinimumLoadedQueue(AvailableQueuesByType availableQueuesByType,
        BalanceDataSnapshot balanceDataSnapshot)
    {
        // Sorts by current load, with a queue missing from the map counting as 0. OrderBy is
        // stable, so ties go to the earlier queue. Example: queues 5, 7 and 9 with loads 5→2, 7→1
        // and 9 absent picks 9. First needs at least one queue; GetPreliminaryBalanceInfo only
        // adds types that have one.
        return availableQueuesByType.Queues
            .OrderBy(queueData => QueueLoadByQueueCodeMap.TryGetValue(queueData.Queue.Code, out var load) ? load : 0)
            .First();
    }

    /// <summary>
    /// A code not yet in the map starts at 1.
    /// </summary>
    protected void IncrementQueueLoad(int code) => QueueLoadByQueueCodeMap.AddOrUpdate(code, 1, (_, load) => load + 1);

    /// <summary>
    /// A missing code is added at 0, and existing loads floor at 0. Example: a load of 1
    /// decremented twice ends at 0, not -1.
    /// </summary>
    protected void DecrementQueueLoad(int code) =>
        QueueLoadByQueueCodeMap.AddOrUpdate(code, 0, (_, load) => Math.Max(0, load - 1));

    /// <summary>
    /// Обновляет статусы позиций в сохранённом результате и снимает нагрузку с очередей завершённых или удалённых позиций.
    /// </summary>
    protected abstract IBalanceResult UpdateOrderBalanceState(OrderContext orderContext,
        IBalanceResult previousBalanceResult, Guid correlationId);

    /// <summary>
    /// Распределяет позиции по наименее загруженным очередям и увеличивает их нагрузку.
    /// </summary>
    protected abstract IBalanceResult BalanceItemsByCurrentQueueLoad(
        IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> itemBalanceInfos, BalanceDataSnapshot balanceDataSnapshot);

    /// <summary>
    /// Снимает нагрузку закрытого заказа с очередей и удаляет его результат балансировки из кеша.
    /// </summary>
    protected virtual void ClearClosedOrderBalanceDataInternal(Guid kitchenOrderId, Guid correlationId,
        IBalanceResult previousBalanceResult)
    {
        // With no cached result there is no recorded load to release and no entry to remove.
        if (previousBalanceResult is null)
        {
            return;
        }

        // Each unit of load the result recorded is removed with its own decrement. Example: code 3
        // with load 2 gets two decrements. The floor at 0 absorbs units that were already released
        // elsewhere.
        foreach (var pair in previousBalanceResult.GetQueueLoadResult().QueueLoadByCode)
        {
            for (var i = 0; i < pair.Value; i++)
            {
                DecrementQueueLoad(pair.Key);
            }
        }

        // The entry is removed only after its load has been released.
        BalanceResultByKitchenOrderIdMap.TryRemove(kitchenOrderId, out _);
    }

    /// <summary>
    /// Обновляет статус позиции по заказу; возвращает true, если позиция удалена или завершена.
    /// </summary>
    protected bool UpdateItemState(KitchenOrderItemInfo itemInfo, OrderContext orderContext)
    {
        // An item missing from the current order, or listed among the saved deleted items, is
        // marked deleted; otherwise its status is refreshed from the order.
        var item = orderContext.KitchenItems.FirstOrDefault(i => i.Id == itemInfo.Id);
        if (item is null || orderContext.SavedDeletedItems.Any(deleted => deleted.ItemId == itemInfo.Id))
        {
            itemInfo.Delete();
        }
        else
        {
            itemInfo.UpdateStatus(item.ProcessingStatus);
        }

        // True tells the caller this item no longer holds queue load and its share can be
        // released.
        return itemInfo.IsDeleted || IsItemFinished(itemInfo);
    }

    /// <summary>
    /// Объединяет результаты и выравнивает нагрузку: новые позиции могут попасть в уже выбранную заказом очередь.
    /// </summary>
    private IBalanceResult Merge(IBalanceResult balanceResult, IBalanceResult newBalanceResult)
    {
        // If either side is null the other is returned as is and no load is adjusted. On an
        // order's first balance, for example, the increments made for the new result already
        // stand.
        if (balanceResult is null || newBalanceResult is null)
        {
            return balanceResult ?? newBalanceResult;
        }

        // countedLoad is the load already applied to the shared map: the previous result's load
        // plus the new result's, which BalanceItemsByCurrentQueueLoad incremented.
        var countedLoad = balanceResult.GetQueueLoadResult().QueueLoadByCode;
        foreach (var pair in newBalanceResult.GetQueueLoadResult().QueueLoadByCode)
        {
            countedLoad[pair.Key] = countedLoad.GetValueOrDefault(pair.Key) + pair.Value;
        }

        // The merged result can count load differently, for example when new items join a queue
        // the order already uses. The difference per code is applied to the shared map. Example:
        // counted {4:3} and merged {4:2} gives one DecrementQueueLoad(4).
        var merged = balanceResult.Merge(newBalanceResult);
        var mergedLoad = merged.GetQueueLoadResult().QueueLoadByCode;
        // The union covers codes present on only one side, e.g. a code only in the merged result
        // with load 1 gets one increment.
        foreach (var code in countedLoad.Keys.Union(mergedLoad.Keys))
        {
            var delta = mergedLoad.GetValueOrDefault(code) - countedLoad.GetValueOrDefault(code);
            for (; delta > 0; delta--)
            {
                IncrementQueueLoad(code);
            }

            for (; delta < 0; delta++)
            {
                DecrementQueueLoad(code);
            }
        }

        return merged;
    }

    private static QueueContext CreateQueueContext(IBalanceResult balanceResult) =>
        balanceResult is null ? QueueContext.Empty : new QueueContext(balanceResult.GetSelectedQueuesByQueueType());

    /// <summary>
    /// Находит для позиции подходящие типы очередей и их очереди: активные, не запрещающие место приготовления
    /// позиции и входящие в группу без источников или с источником заказа.
    /// </summary>
    private static KitchenOrderItemPreliminaryBalanceInfo GetPreliminaryBalanceInfo(KitchenOrderItem item,
        string sourceName, BalanceDataSnapshot snapshot)
    {
        // Types that accept every cooking place are always candidates. Types listing this item's
        // cooking place are added to them, and Distinct drops a type that appears in both.
        var queueTypeIds = snapshot.QueueTypesByCookingPlaceIdMap.TryGetValue(item.CookingPlaceId, out var typeIds)
            ? snapshot.QueueTypesWithAllEnabledCookingPlaces.Concat(typeIds).Distinct()
            : snapshot.QueueTypesWithAllEnabledCookingPlaces;
        // Groups whose sources include the order's source. A null or unknown source gives none,
        // leaving only groups that have no sources.
        var sourceGroups = sourceName != null && snapshot.QueueGroupsBySourceMap.TryGetValue(sourceName, out var groups)
            ? groups
            : new List<QueueGroup>();

        var availableQueuesByType = new List<AvailableQueuesByType>();
        foreach (var queueTypeId in queueTypeIds)
        {
            // Queue types with no configured queues are skipped.
            if (!snapshot.QueuesByQueueTypeMap.TryGetValue(queueTypeId, out var queues))
            {
                continue;
            }

            // A queue qualifies when its restriction list is null or lacks this item's cooking
            // place, and its group either has no sources or lists the order's source. The group's
            // code is stored in QueueData together with the queue.
            var queueDatas = queues
                .Select(queue => (queue, group: snapshot.QueueGroupByQueueMap.GetValueOrDefault(queue)))
                .Where(pair => pair.queue.RestrictedProductionPlaces?.Contains(item.CookingPlaceId) != true
                               && (snapshot.EmptySourceGroups.Contains(pair.group) || sourceGroups.Contains(pair.group)))
                .Select(pair => new QueueData(pair.queue, pair.group.Code))
                .ToArray();
            // Types with no qualifying queue are left out, so every AvailableQueuesByType passed
            // on holds at least one queue.
            if (queueDatas.Length > 0)
            {
                availableQueuesByType.Add(new AvailableQueuesByType(queueTypeId, queueDatas,
                    snapshot.QueueTypeCodeByQueueTypeIdMap.GetValueOrDefault(queueTypeId)));
            }
        }

        return new KitchenOrderItemPreliminaryBalanceInfo
        {
            Id = item.Id,
            CookingPlace = item.CookingPlaceId,
            Name = item.ProductName,
            ProcessingStatus = item.ProcessingStatus,
            AvailableQueuesByType = availableQueuesByType
        };
    }

    /// <summary>
    /// Runs on whichever thread raises ConfigurationChanged, possibly while Balance is running.
    /// Only the BalanceInfo update takes _balanceDataLock.
    /// </summary>
    private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
    {
        var configuration = e.Configuration;
        lock (_balanceDataLock)
        {
            BalanceInfo.UpdateSettings(configuration);
        }

        // Codes of every queue in the new configuration. Groups that are null or have a null queue
        // list are skipped.
        var queueCodes = configuration.QueueGroups
            .Where(group => group?.Queues != null)
            .SelectMany(group => group.Queues)
            .Select(queue => queue.Code)
            .ToHashSet();
        // Load for queues that are no longer configured is dropped. ConcurrentDictionary allows
        // removal while its keys are enumerated.
        foreach (var code in QueueLoadByQueueCodeMap.Keys.Where(code => !queueCodes.Contains(code)))
        {
            QueueLoadByQueueCodeMap.TryRemove(code, out _);
        }

        foreach (var pair in BalanceResultByKitchenOrderIdMap)
        {
            // An order whose result uses any removed queue is evicted entirely. Load on its
            // remaining queues is released, since the removed queues' load was already dropped
            // above. With no cached result, all its visible items count as new on the next
            // Balance.
            if (pair.Value.GetSelectedQueuesByQueueType().Any(queue => !queueCodes.Contains(queue.QueueData.Queue.Code)))
            {
                foreach (var load in pair.Value.GetQueueLoadResult().QueueLoadByCode.Where(load => queueCodes.Contains(load.Key)))
                {
                    for (var i = 0; i < load.Value; i++)
                    {
                        DecrementQueueLoad(load.Key);
                    }
                }

                BalanceResultByKitchenOrderIdMap.TryRemove(pair.Key, out _);
            }
        }

        _logger.Information($"[{nameof(Balancer)}] Configuration changed, balance data updated.");
    }
}
