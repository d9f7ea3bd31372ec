/*
 * Logging contract with information, warning and error levels; errors may carry an exception.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IPluginLogger
{
    void Information(string message);

    void Warning(string message);

    void Error(string message);

    void Error(Exception exception, string message);
}
