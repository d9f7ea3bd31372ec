/*
 * JSON response to a status change, echoing the terminal's id, code, name and resulting active
 * flag next to the shared error fields.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;

public sealed class SetTerminalStatusResponse : Response
{
    [JsonProperty("terminalId")]
    public string TerminalId { get; set; }

    [JsonProperty("terminalCode")]
    public string TerminalCode { get; set; }

    [JsonProperty("terminalName")]
    public string TerminalName { get; set; }

    [JsonProperty("isActive")]
    public bool IsActive { get; set; }
}
