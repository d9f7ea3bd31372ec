/*
 * Web client contract that fetches a KdsConfigResponse and sends terminal status changes, with
 * optional per-call settings.
 */
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IBraratroWebClient
{
    KdsConfigResponse GetConfiguration();

    void SetTerminalStatus(SetTerminalStatusWebRequest request, CallSettings callSettings = null);
}
