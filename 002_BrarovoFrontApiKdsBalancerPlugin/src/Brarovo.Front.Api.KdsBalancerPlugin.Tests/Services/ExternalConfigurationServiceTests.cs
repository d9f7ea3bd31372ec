/*
 * Unit test for ExternalConfigurationService. The web client, cloud API connection service and
 * logger are replaced with Moq mocks. The test checks that the configuration taken from the web
 * client's response is passed back to the caller.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

using AutoFixture;
using Configuration.Models;
using Configuration.Services;
using Configuration.Services.Contracts;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public sealed class ExternalConfigurationServiceTests
{
    private readonly IFixture _fixture;

    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<IBraratroWebClient> _webClientMock;
    private readonly Mock<ICloudApiConnectionService> _cloudApiMock;

    private readonly ExternalConfigurationService _sut;

    public ExternalConfigurationServiceTests()
    {
        _fixture = new Fixture();

        _loggerMock = new Mock<IPluginLogger>();
        _webClientMock = new Mock<IBraratroWebClient>();
        _cloudApiMock = new Mock<ICloudApiConnectionService>();

        // The cloud API mock is left unconfigured in this test. Only the web client's
        // GetConfiguration is set up.
        _sut = new ExternalConfigurationService(
            _loggerMock.Object,
            _webClientMock.Object,
            _cloudApiMock.Object);
    }

    [Fact]
    public void GetConfigurationFromBraratroWeb_WebAnswers_ReturnsItsConfiguration()
    {
        // Error is pinned to false so the response represents a successful answer. Otherwise
        // AutoFixture would assign it a generated value.
        var response = _fixture.Build<KdsConfigResponse>().With(r => r.Error, false).Create();
        _webClientMock.Setup(c => c.GetConfiguration()).Returns(response);

        var result = _sut.GetConfigurationFromBraratroWeb(CancellationToken.None);

        // The returned configuration's terminals are compared structurally with the response's
        // Data.Terminals.
        result.Terminals.Should().BeEquivalentTo(response.Data.Terminals);
    }
}
