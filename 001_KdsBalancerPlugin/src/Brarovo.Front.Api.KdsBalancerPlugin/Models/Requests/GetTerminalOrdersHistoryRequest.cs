/*
 * JSON request naming a terminal by its code and a count of history orders to return.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Requests;

public sealed class GetTerminalOrdersHistoryRequest
{
    [JsonProperty("terminalCode")]
    public string TerminalCode { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }
}
