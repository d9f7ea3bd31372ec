/*
 * Fetches the plugin configuration from remote sources. GetConfigurationFromBraratroWeb consults
 * ICloudApiConnectionService first and then turns the web client's reply into a
 * PluginConfiguration. Every failure on that path is logged and becomes null, so callers only need
 * a null check. GetKdsConfigAsync reads the configuration route through a caller-supplied client
 * and deserializes the JSON without catching errors.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class ExternalConfigurationService : IExternalConfigurationService
{
    public ExternalConfigurationService(IPluginLogger logger, IBraratroWebClient braratroWebClient,
                                        ICloudApiConnectionService cloudApiConnectionService)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(braratroWebClient, nameof(braratroWebClient));
        CheckThat.IsNotNull(cloudApiConnectionService, nameof(cloudApiConnectionService));

        _logger = logger;
        _braratroWebClient = braratroWebClient;
        _cloudApiConnectionService = cloudApiConnectionService;
    }


    public PluginConfiguration GetConfigurationFromBraratroWeb(CancellationToken cancellationToken)
    {
        // Only the Dead state stops the request. Unknown, the state before any notification
        // arrives, still lets the fetch go ahead.
        if (_cloudApiConnectionService.State == CloudApiConnectionState.Dead)
        {
            _logger.Warning("The cloud API is not connected: the configuration is not fetched from the cloud web service.");
            return null;
        }

        try
        {
            var response = _braratroWebClient.GetConfiguration();
            // A null reply, a reply without Data, or a reply with Error set all count as no
            // configuration. The Warning and FormValidationError flags are not checked here.
            if (response?.Data == null || response.Error)
            {
                _logger.Warning("The cloud web service returned no configuration.");
                return null;
            }

            return PluginConfiguration.CreateFrom(response);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Couldn't fetch the configuration from the cloud web service.");
            return null;
        }
    }


    /// <summary>
    /// Network and JSON errors propagate to the caller, unlike GetConfigurationFromBraratroWeb. The
    /// token is passed on to the client's GET.
    /// </summary>
    public async Task<KdsConfigResponse> GetKdsConfigAsync(ICloudServiceClient client, CancellationToken cancellationToken)
    {
        var json = await client.GetAsync(KdsConfigRoute, cancellationToken);
        return JsonConvert.DeserializeObject<KdsConfigResponse>(json);
    }


    private const string KdsConfigRoute = "/api/internal/kor/config";

    private readonly IPluginLogger _logger;
    private readonly IBraratroWebClient _braratroWebClient;
    private readonly ICloudApiConnectionService _cloudApiConnectionService;
}
