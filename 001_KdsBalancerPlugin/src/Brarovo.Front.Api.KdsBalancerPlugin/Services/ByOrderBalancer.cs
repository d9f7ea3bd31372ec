/*
 * Per-order balancing. Items are grouped by queue type across the whole order. Each group goes to
 * one queue, the least loaded among those all its items can use, and that queue's load rises by
 * one per group, not per item. On later updates, each unfinished group is re-checked item by item.
 * Once every item reports finished, the group is marked finished and its queue load drops by one.
 * Plugin uses this class for every mode other than BY_TERMINAL.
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
/// Балансировка по заказу: все позиции заказа одного типа очереди попадают в одну очередь.
/// </summary>
internal class ByOrderBalancer : Balancer
{
    public ByOrderBalancer(IPluginLogger logger, IConfigurationManager configurationManager,
        IBalanceResultRepository balanceResultRepository)
        : base(logger, configurationManager, balanceResultRepository)
    {
    }

    protected override IBalanceResult UpdateOrderBalanceState(OrderContext orderContext,
        IBalanceResult previousBalanceResult, Guid correlationId)
    {
        // A result of another shape, or null, passes through unchanged.
        if (previousBalanceResult is not ByOrderBalanceResult balanceResult)
        {
            return previousBalanceResult;
        }

        // Finished groups are skipped, so a group releases its queue load only once.
        foreach (var group in balanceResult.KitchenOrderItemGroups.Where(group => !group.IsFinished))
        {
            var groupFinished = true;
            foreach (var itemInfo in group.KitchenOrderItemInfos)
            {
                // &= always evaluates its right side, so UpdateItemState runs for every item even
                // after one returns false.
                groupFinished &= UpdateItemState(itemInfo, orderContext);
            }

            // E.g. a group of three items where two report true and one false stays open and keeps
            // its queue load.
            if (groupFinished)
            {
                group.Finish();
                DecrementQueueLoad(group.QueueData.Queue.Code);
            }
        }

        return balanceResult;
    }

    protected override IBalanceResult BalanceItemsByCurrentQueueLoad(
        IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> itemBalanceInfos, BalanceDataSnapshot balanceDataSnapshot)
    {
        var groups = new List<KitchenOrderItemGroupsByOrderBalanceInfo>();
        // An item with several queue types lands in several groups; e.g. item A with types 1 and 2
        // plus item B with type 1 give group 1 {A, B} and group 2 {A}.
        var itemsByQueueType = itemBalanceInfos
            .SelectMany(info => info.AvailableQueuesByType.Select(queues => (info, queues)))
            .GroupBy(pair => pair.queues.QueueTypeId);
        foreach (var itemsOfQueueType in itemsByQueueType)
        {
            // Each group from GroupBy has at least one pair, so the seedless Aggregate below never
            // sees an empty sequence.
            var queuesOfItems = itemsOfQueueType.Select(pair => pair.queues.Queues).ToArray();
            // Очередь группы должна подходить всем её позициям; если такой нет, берётся любая из доступных.
            var commonQueues = queuesOfItems.Aggregate((common, queues) => common.Intersect(queues, QueueData.Comparer));
            if (!commonQueues.Any())
            {
                // E.g. {Q1} and {Q2} share nothing, so both Q1 and Q2 become candidates, and an
                // item may land in a queue it did not list.
                commonQueues = queuesOfItems.SelectMany(queues => queues).Distinct(QueueData.Comparer);
            }

            // The first pair's type code stands for the whole group.
            var queueTypeCode = itemsOfQueueType.First().queues.QueueTypeCode;
            var queueData = GetMinimumLoadedQueue(
                new AvailableQueuesByType(itemsOfQueueType.Key, commonQueues.ToArray(), queueTypeCode),
                balanceDataSnapshot);
            // One increment per group: five items of one type in an order add one to that queue's
            // load, not five.
            IncrementQueueLoad(queueData.Queue.Code);

            // CanBeBalanced is set to true here rather than copied from the preliminary info.
            var itemInfos = itemsOfQueueType
                .Select(pair => new KitchenOrderItemInfo
                {
                    Id = pair.info.Id,
                    CookingPlace = pair.info.CookingPlace,
                    Name = pair.info.Name,
                    ProcessingStatus = pair.info.ProcessingStatus,
                    CanBeBalanced = true
                })
                .ToList();
            groups.Add(new KitchenOrderItemGroupsByOrderBalanceInfo(itemsOfQueueType.Key, queueTypeCode, itemInfos,
                queueData, true));
        }

        return new ByOrderBalanceResult(groups);
    }
}
