/*
 * Lets xUnit theories receive AutoFixture-generated arguments, with interfaces and abstract types
 * filled by Moq mocks from the shared TestHelper fixture.
 */
using AutoFixture.AutoMoq;
using AutoFixture.Xunit2;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers
{
    public class AutoMoqDataAttribute : AutoDataAttribute
    {
        public AutoMoqDataAttribute()
            : base(
                () =>
                    TestHelper.Fixture.Customize(new AutoMoqCustomization())
            )
        { }
    }
}
