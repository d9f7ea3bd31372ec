/*
 * Wraps routing information for a set of terminals so it passes around as one object.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Context
{
    public sealed class TerminalRoutingContext
    {
        public IReadOnlyCollection<TerminalRoutingInfo> TerminalsRouting { get; }

        public TerminalRoutingContext(IReadOnlyCollection<TerminalRoutingInfo> terminalsRouting)
        {
            TerminalsRouting = terminalsRouting;
        }
    }
}
