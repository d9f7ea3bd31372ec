/*
 * Runs a loop that sleeps until the configured local time, then clears the cache of every
 * IHasCache service and old database data, and repeats once a day until cancelled. The delay is
 * recomputed from the TimeProvider on each pass, so every run aims at the next occurrence of the
 * configured time. A failure in one service's ClearCache or in the database clearing is logged,
 * and it stops neither the other clearings nor the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.BackgroundServices;

/// <summary>
/// Раз в сутки, в заданное настройками местное время, очищает кэши сервисов и устаревшие данные в базе.
/// </summary>
internal sealed class CacheClearingService
{
    private readonly IPluginLogger _logger;
    private readonly IReadOnlyList<IHasCache> _servicesWithCache;
    private readonly TimeProvider _timeProvider;
    private readonly CacheClearingSettings _settings;
    private readonly IDbContext _dbContext;

    public CacheClearingService(
        IPluginLogger logger,
        IEnumerable<IHasCache> servicesWithCache,
        TimeProvider timeProvider,
        PluginSettings settings,
        IDbContext dbContext)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(servicesWithCache, nameof(servicesWithCache));
        CheckThat.IsNotNull(timeProvider, nameof(timeProvider));
        CheckThat.IsNotNull(settings, nameof(settings));
        CheckThat.IsNotNull(dbContext, nameof(dbContext));

        _logger = logger;
        // Materialized once, so that the same instances are cleared on every run.
        _servicesWithCache = servicesWithCache.ToList();
        _timeProvider = timeProvider;
        _settings = settings.CacheClearingSettings;
        _dbContext = dbContext;
    }

    /// <summary>
    /// Выполняет очистку каждый день до отмены <paramref name="stoppingToken"/>.
    /// </summary>
    public async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Cancellation during the delay ends the loop through the catch below; cancellation during
        // clearing is noticed at the next check.
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // The delay runs on the injected TimeProvider's clock, and a cancelled token makes
                // it throw OperationCanceledException.
                await Task.Delay(GetDelayToNextClearing(), _timeProvider, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            await ClearAsync();
        }
    }

    private TimeSpan GetDelayToNextClearing()
    {
        var now = _timeProvider.GetLocalNow();
        // Builds today's date at the configured hour and minute with the current offset; Hour must
        // be 0–23 and Minute 0–59, or the DateTimeOffset constructor throws.
        var nextClearing = new DateTimeOffset(now.Year, now.Month, now.Day, _settings.Hour, _settings.Minute, 0, now.Offset);
        // The <= test pushes an exact match to tomorrow, so the delay is never zero. E.g. at 05:30
        // with 04:00 configured, the next run is tomorrow at 04:00, after 22 h 30 min.
        if (nextClearing <= now)
        {
            nextClearing = nextClearing.AddDays(1);
        }

        return nextClearing - now;
    }

    private async Task ClearAsync()
    {
        _logger.Information("Clearing caches and old data.");

        // Each service gets its own try, so one failing cache does not skip the rest.
        foreach (var service in _servicesWithCache)
        {
            try
            {
                service.ClearCache();
            }
            catch (Exception exception)
            {
                _logger.Error(exception, $"Error while clearing cache of [{service.GetType().Name}].");
            }
        }

        // Database clearing runs after every cache, whatever the cache clearings did.
        try
        {
            await _dbContext.ClearOldData();
        }
        catch (Exception exception)
        {
            _logger.Error(exception, "Error while clearing old data in database.");
        }
    }
}
