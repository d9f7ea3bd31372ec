/*
 * Boots the plugin. It reads the settings and, only when they are enabled, builds a DI container,
 * creates the SQLite schema and starts configuration loading plus a periodic fetch. It then
 * prepares print templates, routes kitchen-order and order change events into the order event
 * manager, registers four external operations, and starts metric publishing and the daily cache
 * clearing loop. Each event subscription and operation registration handle goes into
 * _subscriptions. Dispose undoes this in a fixed order: cancel the shared token, stop metrics,
 * dispose the handles, then the container. When the plugin is disabled, _services stays null and
 * Dispose returns at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Database;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.BackgroundServices;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Constants;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models.BusinessMetrics;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin;

/// <summary>
/// Точка входа плагина: Front создаёт её после инициализации <see cref="PluginContext"/>
/// и освобождает при завершении работы.
/// </summary>
public sealed class Plugin : IDisposable
{
    /// <summary>
    /// SQLite database file name; CreateServices places it in the data storage directory returned
    /// by the plugin context service.
    /// </summary>
    private const string DatabaseFileName = "KdsBalancerPlugin.db";

    /// <summary>
    /// Logging interval passed to both business metrics registered in CreateServices.
    /// </summary>
    private static readonly TimeSpan MetricLogInterval = TimeSpan.FromSeconds(10);

    private readonly ServiceProvider _services;
    private readonly MetricPublisher _metricPublisher;
    /// <summary>
    /// Handles of event subscriptions and external operation registrations; Dispose disposes each
    /// of them.
    /// </summary>
    private readonly List<IDisposable> _subscriptions = new();
    /// <summary>
    /// Shared cancellation source for configuration initialization, metric publishing and the cache
    /// clearing loop; Dispose cancels it first.
    /// </summary>
    private readonly CancellationTokenSource _stopping = new();

    public Plugin()
    {
        var settings = new SettingsManager(PluginContext.Log).GetSettings();
        var logger = new PluginLogger(PluginContext.Log, settings);
        // When disabled, the constructor returns early with _services and _metricPublisher still
        // null, and Dispose checks _services before touching anything.
        if (!settings.IsEnabled)
        {
            logger.Warning("KDS balancer plugin is disabled in its settings.");
            return;
        }

        // The host provider from PluginContext.Services is the source from which CreateServices
        // resolves the cloud client entries.
        _services = CreateServices(settings, logger, PluginContext.Services).BuildServiceProvider();

        // A constructor cannot await, so schema creation blocks here and finishes before any event
        // subscription or external operation below is made.
        _services.GetRequiredService<IDbContext>().InitSchemaAsync().GetAwaiter().GetResult();

        var configurationManager = _services.GetRequiredService<IConfigurationManager>();
        // Configuration is initialized before templates and subscriptions. The fetch task is
        // started and not awaited, and its period comes from settings in seconds, so the default
        // 60 gives a one-minute period.
        configurationManager.InitializeConfiguration(_stopping.Token);
        _ = configurationManager.RegisterConfigurationFetchFromBraratroWebAsync(
            TimeSpan.FromSeconds(settings.ConfigurationUpdatePeriodSec));

        // Templates are prepared only after configuration is initialized and before any event can
        // arrive.
        PreparePrintTemplates(_services, settings);

        var pluginContextService = _services.GetRequiredService<IPluginContextService>();
        var orderEventManager = _services.GetRequiredService<IOrderEventManager>();
        // Kitchen-order and order change events both feed the same order event manager through its
        // Enqueue overloads.
        _subscriptions.Add(pluginContextService.SubscribeKitchenOrderChangedEvent(
            Observer.Create<EntityChangedEventArgs<IKitchenOrder>>(orderEventManager.Enqueue)));
        _subscriptions.Add(pluginContextService.SubscribeOrderChangedEvent(
            Observer.Create<EntityChangedEventArgs<IOrder>>(orderEventManager.Enqueue)));

        var terminalService = _services.GetRequiredService<ITerminalService>();
        var bumpService = _services.GetRequiredService<IBumpService>();
        // Each operation receives a tuple of request data, plugin id, plugin module id and client
        // guid, as BumpService.ProcessRequest names them, and returns a string to the caller.
        var externalOperations = new Dictionary<string, Func<(string, string, int, Guid), string>>
        {
            ["GetTerminalStatus"] = c => terminalService.GetTerminalStatus(c),
            ["ChangeTerminalStatus"] = c => terminalService.ChangeTerminalStatus(c),
            ["GetTerminalOrdersHistory"] = c => terminalService.GetTerminalOrdersHistory(c),
            ["Bump"] = c => bumpService.ProcessRequest(c),
        };
        // Each operation is registered under the plugin name from settings, so a caller addresses
        // it by that name plus the dictionary key, e.g. "Bump".
        foreach (var (operationName, operation) in externalOperations)
        {
            _subscriptions.Add(pluginContextService.RegisterExternalOperation<string, string>(
                settings.PluginName, operationName, operation));
        }

        // The publisher is kept in a field so that Dispose can stop it, and it is started
        // synchronously before the constructor returns.
        _metricPublisher = _services.GetRequiredService<MetricPublisher>();
        _metricPublisher.StartAsync(_stopping.Token).GetAwaiter().GetResult();
        // The clearing loop runs without being awaited and ends when _stopping is cancelled.
        _ = _services.GetRequiredService<CacheClearingService>().ExecuteAsync(_stopping.Token);

        logger.Information($"KDS balancer plugin started: external operations of service [{settings.PluginName}].");
    }

    public void Dispose()
    {
        if (_services is null)
        {
            return;
        }

        // Cancellation comes first, so the clearing loop and other work holding the token see it
        // before the container disposes the services they use.
        _stopping.Cancel();
        _metricPublisher.StopAsync(CancellationToken.None).GetAwaiter().GetResult();
        // Subscriptions and operation registrations are released before the container, so that
        // events and external calls stop reaching services that are about to be disposed.
        _subscriptions.ForEach(s => s.Dispose());
        _services.Dispose();
        _stopping.Dispose();
    }

    /// <summary>
    /// Компонует сервисы плагина; <paramref name="host"/> - сервисы Front, отдающие клиент облачного веб-сервиса.
    /// </summary>
    internal static IServiceCollection CreateServices(PluginSettings settings, IPluginLogger logger, IServiceProvider host)
    {
        // The settings and logger passed in become singletons, so every service shares the same
        // instances.
        var services = new ServiceCollection();
        services.AddSingleton(settings);
        services.AddSingleton(logger);
        services.AddSingleton(TimeProvider.System);
        // The cloud client entries are resolved from the host on first request. GetService returns
        // null when the host lacks the service, and the factory then yields null.
        services.AddSingleton(_ => (ICloudApiClient)host.GetService(typeof(ICloudApiClient)));
        services.AddSingleton(_ => (ICloudServiceFactory)host.GetService(typeof(ICloudServiceFactory)));
        // Scoped, so each scope asks the host for ICloudContext again.
        services.AddScoped(_ => (ICloudContext)host.GetService(typeof(ICloudContext)));
        services.AddSingleton<IPluginContextService, PluginContextService>();

        // The connection string puts the database file in the plugin data storage directory,
        // creates the file if it is absent, enforces foreign keys and pools connections.
        services.AddSingleton<IDbContext>(sp => new DbContext(
            new SqliteConnectionStringBuilder
            {
                DataSource = Path.Combine(sp.GetRequiredService<IPluginContextService>().GetDataStorageDirectoryPath(), DatabaseFileName),
                Mode = SqliteOpenMode.ReadWriteCreate,
                ForeignKeys = true,
                Pooling = true,
            }.ToString(),
            logger,
            settings));
        services.AddSingleton<IOrderRepository, OrderRepository>();
        services.AddSingleton<IHistoryRepository, HistoryRepository>();
        services.AddSingleton<IRoutingRepository, RoutingRepository>();
        services.AddSingleton<IBalanceResultRepository, BalanceResultRepository>();
        services.AddSingleton<IOrderItemSlipRepository, OrderItemSlipRepository>();

        services.AddSingleton<IBraratroWebClient, BraratroWebClient>();
        services.AddSingleton<ICloudApiConnectionService, CloudApiConnectionService>();
        services.AddSingleton<IFileConfigurationService, FileConfigurationService>();
        services.AddSingleton<IExternalConfigurationService, ExternalConfigurationService>();
        services.AddSingleton<IConfigurationManager, ConfigurationManager>();

        // Two IMetric instances are registered, and resolving IEnumerable<IMetric> yields both of
        // them.
        services.AddSingleton<IMetric>(new GaugeMetric(BusinessMetricName.PrintTimeAverageMs, MetricLogInterval));
        services.AddSingleton<IMetric>(new ManagedCounterMetric(BusinessMetricName.PipelineEventsInQueue, MetricLogInterval));
        services.AddSingleton<IMetricProvider, MetricProvider>();
        services.AddSingleton<MetricPublisher>();

        services.AddSingleton<IExternalDataManager, ExternalDataManager>();
        services.AddSingleton<IExternalDataAdapter, ExternalDataAdapter>();
        services.AddSingleton<IHashService, HashService>();
        services.AddSingleton<IRazorRunnerService, RazorRunnerService>();
        services.AddSingleton<PrintDocumentGenerator>();
        // The interface maps to the same PrintDocumentGenerator instance on which
        // PreparePrintTemplates compiles the templates.
        services.AddSingleton<IPrintDocumentGenerator>(sp => sp.GetRequiredService<PrintDocumentGenerator>());
        services.AddSingleton<IPrintService, PrintService>();
        // Through AddWithCache, these four services also appear among the IHasCache services that
        // CacheClearingService clears.
        AddWithCache<IOrderDataExtractor, OrderDataExtractor>(services);
        AddWithCache<IHistoryManager, HistoryManager>(services);
        AddWithCache<ITerminalRouter, TerminalRouter>(services);
        AddWithCache<IOrderFilter, OrderFilter>(services);
        // BY_TERMINAL selects ByDishBalancer and any other mode selects ByOrderBalancer;
        // ActivatorUtilities fills each constructor from the container.
        services.AddSingleton<IBalancer>(sp => settings.BalancingMode == BalancingMode.BY_TERMINAL
            ? ActivatorUtilities.CreateInstance<ByDishBalancer>(sp)
            : ActivatorUtilities.CreateInstance<ByOrderBalancer>(sp));
        // The queue of event and bump context pairs that BumpService enqueues into.
        services.AddSingleton<IEventQueueManager<(EventContext, BumpContext)>, PipelineManager>();
        services.AddSingleton<IOrderEventManager, OrderEventManager>();
        services.AddSingleton<IBumpService, BumpService>();
        services.AddSingleton<ITerminalService, TerminalService>();
        services.AddSingleton<CacheClearingService>();
        return services;
    }

    /// <summary>
    /// Даёт шаблонам печати сборки плагина и SDK и, если так задано в настройках, компилирует их заранее.
    /// </summary>
    private static void PreparePrintTemplates(IServiceProvider services, PluginSettings settings)
    {
        // Passes the Razor runner the module names of the plugin assembly and the SDK assembly.
        services.GetRequiredService<IRazorRunnerService>().UpdateRazorAssemblyReference(
            typeof(Plugin).Assembly.ManifestModule.Name, new[] { typeof(PluginContext).Assembly.ManifestModule.Name });
        if (settings.CompilePrintTemplates)
        {
            services.GetRequiredService<PrintDocumentGenerator>().CompileTemplates();
        }
    }

    /// <summary>
    /// Registers one singleton under three types: itself, its service interface and IHasCache. The
    /// cache clearer therefore clears the very object the rest of the plugin uses, whereas a
    /// separate AddSingleton&lt;TService, TImplementation&gt; would create a second instance.
    /// </summary>
    private static void AddWithCache<TService, TImplementation>(IServiceCollection services)
        where TService : class
        where TImplementation : class, TService, IHasCache
    {
        services.AddSingleton<TImplementation>();
        services.AddSingleton<TService>(sp => sp.GetRequiredService<TImplementation>());
        services.AddSingleton<IHasCache>(sp => sp.GetRequiredService<TImplementation>());
    }
}
