/*
 * One JSON state-history entry: the numeric state, when it "changed", and the terminal code
 * involved.
 */
using System;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class StateHistory
    {
        [JsonProperty("state")]
        public int State { get; set; }

        [JsonProperty("changed")]
        public DateTime DateChanged { get; set; }

        [JsonProperty("terminalCode")]
        public string TerminalCode { get; set; }
    }
}
