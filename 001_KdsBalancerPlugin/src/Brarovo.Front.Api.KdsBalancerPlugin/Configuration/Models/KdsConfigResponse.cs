/*
 * Deserialized reply from the configuration route: three status flags plus a Data payload that
 * PluginConfiguration.CreateFrom copies.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

using Data = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config.Data;

public sealed class KdsConfigResponse
{
    public bool Warning { get; set; }

    public bool Error { get; set; }

    public bool FormValidationError { get; set; }

    public Data Data { get; set; }
}
