/*
 * Checks that a TerminalRouter built before the configuration changes routes to a terminal that
 * exists only in the configuration raised through ConfigurationChanged.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalRouterTests
{
    [Fact]
    public void Route_ConfigurationChanged_RoutesOnNewTerminals()
    {
        var configuration = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        var terminal = ModelsHelper.CreateEmptyTerminal();
        terminal.OrdersPredicate = CreateOrderPredicate();
        terminal.ShowEmptyOrders = true;
        configuration.Terminals.Add(terminal);
        var terminalRouter = SetupTerminalRouter();

        // The new configuration holds only this terminal, which shows empty orders and uses the
        // test's order predicate, so exactly one routing entry for its code is expected.
        _configurationManagerMock.Raise(m => m.ConfigurationChanged += null, new ConfigurationChangedEventArgs(configuration));
        var result = terminalRouter.Route(CreateEventContext(), CreateBumpContext(), CreateDefaultOrderContext(), CreateQueueContext(2, 4));

        result.Item5.TerminalsRouting.Should().ContainSingle(r => r.TerminalCode == terminal.Code);
    }
}
