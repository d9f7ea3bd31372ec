/*
 * Groups repository tests so they share one RepositoryFixture instance.
 */
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories.Base
{
    [CollectionDefinition("Repository collection")]
    public class RepositoryCollection : ICollectionFixture<RepositoryFixture>
    {
    }
}
