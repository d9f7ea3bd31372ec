/*
 * Common base for JSON responses: an error flag plus a message text.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;

public abstract class Response
{
    [JsonProperty("error")]
    public bool Error { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }
}
