/*
 * Immutable snapshot of the plugin settings, which Plugin.CreateServices registers as a singleton
 * for every service to read. IsEnabled decides whether Plugin starts anything at all.
 * BalancingMode picks the balancer class. CompilePrintTemplates decides whether templates are
 * compiled at startup. ConfigurationUpdatePeriodSec sets the period, in seconds, of the
 * configuration fetch. The constructor stores each argument unchanged, so ranges and nulls are not
 * checked here.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;

public sealed class PluginSettings
{
    public string PluginName { get; }

    public BalancingMode BalancingMode { get; }

    public IReadOnlyCollection<BalancingParameters> BalancingParameters { get; }

    public string SpecialGrillTemplatePath { get; }

    public string PickListTemplatePath { get; }

    public int ClearTimeoutSec { get; }

    public bool UseReceiptTemplate { get; }

    public bool CompilePrintTemplates { get; }

    public int ConfigurationUpdatePeriodSec { get; }

    public bool IsEnabled { get; }

    public LogLevel LogLevel { get; }

    /// <summary>
    /// Глубина хранения истории в часах.
    /// </summary>
    public int HistoryClearingDepth { get; }

    /// <summary>
    /// Read by CacheClearingService to compute the time of its next daily run.
    /// </summary>
    public CacheClearingSettings CacheClearingSettings { get; }

    public PluginSettings(
        string pluginName,
        BalancingMode balancingMode,
        IReadOnlyCollection<BalancingParameters> balancingParameters,
        string specialGrillTemplatePath,
        string pickListTemplatePath,
        int clearTimeoutSec,
        bool useReceiptTemplate,
        bool compilePrintTemplates,
        int configurationUpdatePeriodSec,
        bool isEnabled,
        LogLevel logLevel,
        int historyClearingDepth,
        CacheClearingSettings cacheClearingSettings)
    {
        PluginName = pluginName;
        BalancingMode = balancingMode;
        BalancingParameters = balancingParameters;
        SpecialGrillTemplatePath = specialGrillTemplatePath;
        PickListTemplatePath = pickListTemplatePath;
        ClearTimeoutSec = clearTimeoutSec;
        UseReceiptTemplate = useReceiptTemplate;
        CompilePrintTemplates = compilePrintTemplates;
        ConfigurationUpdatePeriodSec = configurationUpdatePeriodSec;
        IsEnabled = isEnabled;
        LogLevel = logLevel;
        HistoryClearingDepth = historyClearingDepth;
        CacheClearingSettings = cacheClearingSettings;
    }
}
