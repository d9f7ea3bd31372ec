using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests;

/// <summary>
/// Balancer-наследник, который при каждом вызове Balance захватывает снимок
/// данных балансировки из непубличного свойства BalanceInfo. Снимок фиксирует
/// состояние данных на момент вызова.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming", Justification = "In this project a nonstandard naming convention is adopted")]
internal class SnapshotCapturingBalancer(
    IPluginLogger logger,
    IConfigurationManager configurationManager,
    IBalanceResultRepository balanceResultRepository
) : TestableBalancer(logger, configurationManager, balanceResultRepository)
{
    /// <summary>
    /// Снимки BalanceInfo на момент каждого вызова Balance.
    /// </summary>
    public List<BalanceDataSnapshot> CapturedSnapshots { get; } = new();

    /// <summary>
    /// Looked up by name; if the property is renamed, this stays null and the first Balance call
    /// throws.
    /// </summary>
    private static readonly PropertyInfo s_BalanceInfoProperty = typeof(KdsBalancerPlugin.Services.Balancer).GetProperty(
        "BalanceInfo",
        BindingFlags.Instance | BindingFlags.NonPublic
    )!;

    /// <summary>
    /// Declared with new, so it hides the base method instead of overriding it: only calls through
    /// a SnapshotCapturingBalancer reference are captured, while calls through a Balancer reference
    /// run the real balancing.
    /// </summary>
    public new (EventContext, BumpContext, OrderContext?, QueueContext?) Balance(
        EventContext eventContext,
        BumpContext bumpContext,
        OrderContext? orderContext
    ) {
        // Read on every call, so each snapshot shows BalanceInfo as it was at that call.
        var balanceInfo = (BalanceData)s_BalanceInfoProperty.GetValue(this)!;
        CapturedSnapshots.Add(new BalanceDataSnapshot(balanceInfo));
        // Возвращаем QueueContext.Empty без выполнения балансировки.
        return (eventContext, bumpContext, orderContext, QueueContext.Empty);
    }
}
