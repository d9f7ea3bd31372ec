/*
 * Subclass of TestableBalancer that records which preliminary item infos reach the per-queue
 * balancing step. It inherits all other behaviour from TestableBalancer.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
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
    /// <summary>
    /// Items from every call accumulate in call order and are never cleared, so a test that runs
    /// several balancing passes sees all of them together.
    /// </summary>
    public List<KitchenOrderItemPreliminaryBalanceInfo> CapturedItems { get; } = [];

    protected override IBalanceResult? BalanceItemsByCurrentQueueLoad(
        IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> infos,
        BalanceDataSnapshot balanceDataSnapshot
    ) {
        // AddRange enumerates the sequence right away, so a lazily filtered input is materialised
        // here; the snapshot argument is ignored.
        CapturedItems.AddRange(infos);
        // Unlike TestableBalancer's override, which returns null, this returns a non-null result
        // with no queues.
        return new TestBalanceResult([]);
    }
}
