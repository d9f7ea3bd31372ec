/*
 * JSON request that marks a terminal, given by its code, as active or inactive.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Requests;

public sealed class SetTerminalStatusRequest
{
    [JsonProperty("terminalCode")]
    public string TerminalCode { get; set; }

    [JsonProperty("isActive")]
    public bool IsActive { get; set; }
}
