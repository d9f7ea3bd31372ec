/*
 * Immutable pairing of a queue number with a read-only set of terminal codes; the constructor
 * stores both as given, with no checks.
 */
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;

public sealed class BalancingParameters
{
    public int Queue { get; }

    public IReadOnlyCollection<string> TerminalCodes { get; }

    public BalancingParameters(int queue, IReadOnlyCollection<string> terminalCodes)
    {
        Queue = queue;
        TerminalCodes = terminalCodes;
    }
}
