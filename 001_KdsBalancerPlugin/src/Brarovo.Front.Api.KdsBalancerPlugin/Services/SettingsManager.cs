/*
 * Builds the plug-in's PluginSettings from the application's default settings object each time
 * GetSettings is called. Raw strings are normalized on the way: each balancing-parameter entry is
 * parsed into a queue number and terminal codes, and the balancing mode and log level are parsed
 * as enums. Malformed values are logged as warnings through the injected log, then dropped or
 * replaced by a default.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Properties;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

public sealed class SettingsManager
{
    /// <summary>
    /// A null log is rejected here because both parsers write their warnings to it.
    /// </summary>
    public SettingsManager(ILog log)
    {
        CheckThat.IsNotNull(log, nameof(log));

        _log = log;
    }


    public PluginSettings GetSettings()
    {
        var settings = Settings.Default;

        // A missing BalancingParameters collection gives an empty list instead of failing.
        var settingsBalancingParameters = settings.BalancingParameters?.Cast<string>() ?? Enumerable.Empty<string>();
        // Entries that fail to parse come back as null and are filtered out, so the list holds
        // only parsed entries.
        var balancingParameters = settingsBalancingParameters
            .Select(ParseBalancingParameters)
            .Where(p => p != null)
            .ToList();

        return new PluginSettings(
            settings.PluginName,
            ParseEnum(settings.BalancingMode, BalancingMode.MinByOrderAmount, nameof(settings.BalancingMode)),
            balancingParameters,
            settings.SpecialGrillTemplate,
            settings.PickListTemplate,
            settings.ClearTimeoutSec,
            settings.UseReceiptTemplate,
            settings.CompilePrintTemplates,
            settings.ConfigurationUpdatePeriodSec,
            settings.IsEnabled,
            ParseEnum(settings.LogLevel, LogLevel.Information, nameof(settings.LogLevel)),
            settings.HistoryClearingDepth,
            new CacheClearingSettings(settings.CacheClearingHour, settings.CacheClearingMinute));
    }


    private BalancingParameters ParseBalancingParameters(string value)
    {
        var parts = value.Split('|');
        // The expected form is queue|codes. For example, "3|A, B,,C" gives queue 3 and codes A, B,
        // C, while "3|A|B" (three parts) and "x|A" (queue not an integer) are skipped. "3|" is
        // accepted with no codes.
        if (parts.Length != 2 || !int.TryParse(parts[0], out var queue))
        {
            _log.Warn($"Invalid balancing parameters [{value}] are skipped.");
            return null;
        }

        var terminalCodes = parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return new BalancingParameters(queue, terminalCodes);
    }


    private TEnum ParseEnum<TEnum>(string value, TEnum defaultValue, string settingName) where TEnum : struct
    {
        // Matching ignores case, so "information" maps to LogLevel.Information. An unparsable
        // value falls back to the given default after a warning.
        if (Enum.TryParse(value, true, out TEnum result))
        {
            return result;
        }

        _log.Warn($"Invalid value [{value}] of the setting [{settingName}], [{defaultValue}] is used.");
        return defaultValue;
    }


    private readonly ILog _log;
}
