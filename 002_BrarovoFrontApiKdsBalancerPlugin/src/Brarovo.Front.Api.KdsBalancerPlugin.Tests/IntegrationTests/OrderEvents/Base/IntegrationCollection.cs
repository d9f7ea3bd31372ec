/*
 * Binds the "Integration collection" name to one IntegrationFixture instance, which its test
 * classes share and use serially.
 */
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.OrderEvents.Base
{
    [CollectionDefinition("Integration collection")]
    public class IntegrationCollection : ICollectionFixture<IntegrationFixture>
    {
    }
}
