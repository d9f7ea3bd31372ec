/*
 * Filters messages by the LogLevel from PluginSettings before writing them to ILog. Information
 * passes only at Information or lower, warnings only at Warning or lower, and errors at any level
 * except None. Example: with Critical, information and warnings are dropped and errors are
 * written.
 */
using System;
using Microsoft.Extensions.Logging;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

public sealed class PluginLogger : IPluginLogger
{
    public PluginLogger(ILog log, PluginSettings settings)
    {
        CheckThat.IsNotNull(log, nameof(log));
        CheckThat.IsNotNull(settings, nameof(settings));

        _log = log;
        // LogLevel is an enum copied at construction, so later changes to settings.LogLevel do not
        // affect this instance.
        _logLevel = settings.LogLevel;
    }


    public void Information(string message)
    {
        if (_logLevel <= LogLevel.Information)
        {
            _log.Info(message);
        }
    }


    public void Warning(string message)
    {
        if (_logLevel <= LogLevel.Warning)
        {
            _log.Warn(message);
        }
    }


    public void Error(string message)
    {
        if (_logLevel != LogLevel.None)
        {
            _log.Error(message);
        }
    }


    public void Error(Exception exception, string message)
    {
        if (_logLevel != LogLevel.None)
        {
            _log.Error(message, exception);
        }
    }


    private readonly ILog _log;
    private readonly LogLevel _logLevel;
}
