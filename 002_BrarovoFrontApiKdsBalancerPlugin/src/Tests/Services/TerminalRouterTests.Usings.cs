// Stand-in: empty namespaces that the using lines of TerminalRouterTests.cs here name.
namespace Brarovo.Front.Api.KdsBalancerPlugin
{
    namespace Contracts.Api { }
    namespace Contracts.Plugin.Providers { }
    namespace Models.Abstractions { }
    namespace Models.Dto.Predicate { }
    namespace Models.Interfaces { }
    namespace Models.Plugin { }
    namespace Scheduling { }
}
