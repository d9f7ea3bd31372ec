/*
 * Checks that HashHelper.CreateMD5 returns the MD5 digest of a known input written as uppercase
 * hexadecimal text.
 */
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.HelperTests
{
    public sealed class HashHelperTests
    {
        [Fact]
        public void CreateMD5_ShouldReturnCorrectHash_ForKnownInput()
        {
            // Arrange
            var input = "hello";
            var expectedHash = "5D41402ABC4B2A76B9719D911017C592"; // MD5 hash of "hello"

            // Act
            var result = HashHelper.CreateMD5(input);

            // Assert
            result.Should().Be(expectedHash);
        }
    }
}
