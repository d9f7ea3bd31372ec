/*
 * Per-dish balancing on top of Balancer. When an order is first balanced, each item gets the least
 * loaded queue for every queue type it may use. Each chosen queue's load goes up by one unless the
 * item is already finished. On later updates, unfinished, non-deleted, balanceable items are
 * re-checked. Each item whose UpdateItemState returns true releases every queue it held. Plugin
 * uses this class for BY_TERMINAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Балансировка по блюдам: каждая позиция попадает в наименее загруженную очередь каждого подходящего ей типа.
/// </summary>
internal class ByDishBalancer : Balancer
{
    public ByDishBalancer(IPluginLogger logger, IConfigurationManager configurationManager,
        IBalanceResultRepository balanceResultRepository)
        : base(logger, configurationManager, balanceResultRepository)
    {
    }

    protected override IBalanceResult UpdateOrderBalanceState(OrderContext orderContext,
        IBalanceResult previousBalanceResult, Guid correlationId)
    {
        // A result of another shape, or null, is returned unchanged, and no queue load changes.
        if (previousBalanceResult is not ByDishBalanceResult balanceResult)
        {
            return previousBalanceResult;
        }

        // Finished items are filtered out, so an item releases its queues at most once, and items
        // that were already finished at balancing, which added no load, never subtract any.
        foreach (var itemInfo in balanceResult.KitchenOrderItems.Where(item =>
                     item.CanBeBalanced && !item.IsDeleted && !IsItemFinished(item)))
        {
            // Only items for which UpdateItemState returns true release their queues here.
            if (!UpdateItemState(itemInfo, orderContext))
            {
                continue;
            }

            // One decrement per queue type the item was placed in, matching the one increment per
            // type at balancing; e.g. an item placed in queues of two types lowers both loads by
            // one.
            foreach (var queueByQueueType in itemInfo.QueueByQueueTypes)
            {
                DecrementQueueLoad(queueByQueueType.QueueData.Queue.Code);
            }
        }

        return balanceResult;
    }

    protected override IBalanceResult BalanceItemsByCurrentQueueLoad(
        IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> itemBalanceInfos, BalanceDataSnapshot balanceDataSnapshot)
    {
        var items = new List<KitchenOrderItemByDishBalanceInfo>();
        foreach (var info in itemBalanceInfos)
        {
            var itemInfo = new KitchenOrderItemByDishBalanceInfo
            {
                Id = info.Id,
                CookingPlace = info.CookingPlace,
                Name = info.Name,
                ProcessingStatus = info.ProcessingStatus,
                CanBeBalanced = info.CanBeBalanced,
                QueueByQueueTypes = new List<QueueByQueueType>()
            };
            // Each queue type is balanced on its own, so one item can hold several queues at once.
            foreach (var availableQueues in info.AvailableQueuesByType)
            {
                var queueData = GetMinimumLoadedQueue(availableQueues, balanceDataSnapshot);
                // An item already finished when first balanced still records a queue but adds no
                // load.
                if (!IsItemFinished(itemInfo))
                {
                    IncrementQueueLoad(queueData.Queue.Code);
                }

                // E.g. an item with two available queue types ends up with two QueueByQueueType
                // entries, one per type.
                itemInfo.QueueByQueueTypes.Add(new QueueByQueueType(availableQueues.QueueTypeId, queueData,
                    availableQueues.QueueTypeCode));
            }

            items.Add(itemInfo);
        }

        return new ByDishBalanceResult(items);
    }
}
