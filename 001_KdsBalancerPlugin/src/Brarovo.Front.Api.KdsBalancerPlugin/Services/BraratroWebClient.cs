/*
 * Wraps an injected cloud API client to call two fixed internal web routes: one reads the KDS
 * configuration and one sends a terminal status. Both public methods go through private helpers
 * that log the route and then delegate to CallWeb. The configuration read sends a shared empty
 * object as its body and deserializes the reply with Newtonsoft JSON. The status call passes the
 * caller's request and settings through and returns nothing.
 */
using Newtonsoft.Json;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

public sealed class BraratroWebClient : IBraratroWebClient
{
    /// <summary>
    /// Both dependencies are checked with CheckThat, so a null argument fails here rather than on
    /// the first call.
    /// </summary>
    public BraratroWebClient(ICloudApiClient cloudApiClient, IPluginLogger logger)
    {
        CheckThat.IsNotNull(cloudApiClient, nameof(cloudApiClient));
        CheckThat.IsNotNull(logger, nameof(logger));

        _apiClient = cloudApiClient;
        _logger = logger;
    }

    public KdsConfigResponse GetConfiguration()
        => Get<object, KdsConfigResponse>(KdsConfigRoute, s_EmptyBody);

    public void SetTerminalStatus(SetTerminalStatusWebRequest request, CallSettings callSettings = null)
        => Send(SetTerminalStatusRoute, request, callSettings);

    #region Helpers

    private TResponse Get<TRequest, TResponse>(string apiRoute, TRequest request,
                                               CallSettings callSettings = null)
        where TRequest : class
        where TResponse : class
    {
        _logger.Information($"Sending request to iikoweb: Route = [{apiRoute}]");
        return _apiClient.CallWeb(apiRoute, request, callSettings, JsonConvert.DeserializeObject<TResponse>);
    }


    private void Send<TRequest>(string apiRoute, TRequest request, CallSettings callSettings = null)
        where TRequest : class
    {
        _logger.Information($"Sending request to iikoweb: Route = [{apiRoute}]");
        _apiClient.CallWeb(apiRoute, request, callSettings);
    }

    #endregion

    private const string KdsConfigRoute = "/api/internal/kor/config";
    private const string SetTerminalStatusRoute = "/api/internal/kor/terminal/set-status";

    private readonly ICloudApiClient _apiClient;
    private readonly IPluginLogger _logger;

    /// <summary>
    /// One static empty object is reused as the request body for every configuration call, since
    /// that route needs no input.
    /// </summary>
    private static readonly object s_EmptyBody = new();
}
