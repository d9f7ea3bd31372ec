/*
 * Holds the current plugin configuration in memory, loads it at startup and refreshes it
 * periodically from the cloud, saving each update to the configuration file and raising
 * ConfigurationChanged. InitializeConfiguration must run first. It prefers the configuration
 * fetched from the web and falls back to the file, and it throws if neither yields one.
 * RegisterConfigurationFetchFromBraratroWebAsync then polls the cloud KDS config on a timer until
 * Dispose cancels the shared token source. Update and UpdateConfigurationFromKds replace the
 * configuration and write the file under one lock, then raise the event after releasing it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class ConfigurationManager : IConfigurationManager, IDisposable
{
    public ConfigurationManager(IPluginLogger logger, IServiceScopeFactory serviceScopeFactory,
                                ICloudServiceFactory cloudServiceFactory,
                                IFileConfigurationService fileConfigurationService,
                                IExternalConfigurationService externalConfigurationService)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(serviceScopeFactory, nameof(serviceScopeFactory));
        CheckThat.IsNotNull(cloudServiceFactory, nameof(cloudServiceFactory));
        CheckThat.IsNotNull(fileConfigurationService, nameof(fileConfigurationService));
        CheckThat.IsNotNull(externalConfigurationService, nameof(externalConfigurationService));

        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _cloudServiceFactory = cloudServiceFactory;
        _fileConfigurationService = fileConfigurationService;
        _externalConfigurationService = externalConfigurationService;
    }


    public event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;


    /// <summary>
    /// Reads the field without taking _lock. It stays null until InitializeConfiguration has stored
    /// a configuration.
    /// </summary>
    public PluginConfiguration GetConfiguration() => _configuration;


    public void Update(PluginConfiguration configuration)
    {
        // Holding the lock across the field assignment and the file write keeps concurrent updates
        // from leaving memory and file with different configurations.
        lock (_lock)
        {
            _configuration = configuration;
            _fileConfigurationService.UpdateConfigurationFile(configuration);
        }

        // Raised outside the lock, so handlers run unlocked. Each handler receives the
        // configuration this call stored, even if another update has replaced the field in the
        // meantime.
        ConfigurationChanged?.Invoke(this, new ConfigurationChangedEventArgs(configuration));
    }


    public void InitializeConfiguration(CancellationToken cancellationToken)
    {
        // File initialization is attempted whatever the web fetch returns. Its result only matters
        // when the fetch yields null.
        var isFileInitialized = _fileConfigurationService.TryInitConfigurationFile();

        var configuration = _externalConfigurationService.GetConfigurationFromBraratroWeb(cancellationToken);
        if (configuration != null)
        {
            _logger.Information("Plugin configuration is fetched from the cloud web service.");
            // Goes through Update so the configuration fetched from the web is also written to the
            // file.
            Update(configuration);
            return;
        }

        // The web fetch returned nothing and the file could not be initialized, so there is no
        // source left to read.
        if (!isFileInitialized)
        {
            throw new Exception("Couldn't fetch plugin configuration!");
        }

        configuration = _fileConfigurationService.GetConfigurationFromFile();
        if (configuration == null)
        {
            throw new Exception("Couldn't initialize plugin configuration!");
        }

        _logger.Warning("Plugin configuration is read from the configuration file.");
        // Assigned directly rather than through Update, so the file is not rewritten with what was
        // just read from it.
        _configuration = configuration;
        ConfigurationChanged?.Invoke(this, new ConfigurationChangedEventArgs(configuration));
    }


    public void UpdateConfigurationFromKds(KdsConfigResponse response)
    {
        PluginConfiguration configuration;
        lock (_lock)
        {
            // The KDS response supplies everything except QueueTypes, which is carried over from
            // the current configuration. This reads _configuration, so it relies on
            // InitializeConfiguration having stored one.
            configuration = PluginConfiguration.CreateFrom(response);
            configuration.QueueTypes = _configuration.QueueTypes;
            _configuration = configuration;
            _fileConfigurationService.UpdateConfigurationFile(configuration);
        }

        ConfigurationChanged?.Invoke(this, new ConfigurationChangedEventArgs(configuration));
    }


    public async Task RegisterConfigurationFetchFromBraratroWebAsync(TimeSpan period)
    {
        var cancellationToken = _cancellationTokenSource.Token;
        // PeriodicTimer fires its first tick one period after creation, so the first fetch happens
        // after the period, not immediately.
        using var timer = new PeriodicTimer(period);
        try
        {
            // WaitForNextTickAsync throws OperationCanceledException once Dispose cancels the
            // token. The empty catch turns that into normal completion of the loop.
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                await FetchKdsConfigAsync(cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }


    public void Dispose()
    {
        _cancellationTokenSource.Cancel();
    }


    /// <summary>
    /// Each fetch resolves ICloudContext from a fresh DI scope, which is disposed when the method
    /// returns. Exceptions are logged and swallowed so one failed fetch does not end the polling
    /// loop. Once cancellation has been requested, the filter lets them propagate to the loop
    /// instead.
    /// </summary>
    private async Task FetchKdsConfigAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var cloudContext = scope.ServiceProvider.GetRequiredService<ICloudContext>();
            // When there is no cloud connection the tick does nothing and the current
            // configuration stays in place.
            if (!cloudContext.IsConnected)
            {
                return;
            }

            var client = _cloudServiceFactory.CreateClient();
            var response = await _externalConfigurationService.GetKdsConfigAsync(client, cancellationToken);
            // A null response, or one without Data, leaves the configuration unchanged.
            if (response?.Data != null)
            {
                UpdateConfigurationFromKds(response);
            }
        }
        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
        {
            _logger.Error(ex, "Couldn't fetch plugin configuration from the cloud service.");
        }
    }


    private readonly IPluginLogger _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ICloudServiceFactory _cloudServiceFactory;
    private readonly IFileConfigurationService _fileConfigurationService;
    private readonly IExternalConfigurationService _externalConfigurationService;
    /// <summary>
    /// Shared between the polling loop, which reads its token, and Dispose, which cancels it.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    /// <summary>
    /// Guards writes of _configuration together with the matching file write.
    /// </summary>
    private readonly object _lock = new();

    private PluginConfiguration _configuration;
}
