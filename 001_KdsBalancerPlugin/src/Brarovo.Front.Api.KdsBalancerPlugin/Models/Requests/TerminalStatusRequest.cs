/*
 * JSON request that asks for the status of the terminal with this code.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Requests;

public sealed class TerminalStatusRequest
{
    [JsonProperty("code")]
    public string Code { get; set; }
}
