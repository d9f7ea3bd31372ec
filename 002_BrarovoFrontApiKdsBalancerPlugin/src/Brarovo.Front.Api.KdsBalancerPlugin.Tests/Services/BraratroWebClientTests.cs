/*
 * Builds a BraratroWebClient on mocked ICloudApiClient and IPluginLogger instances so that its
 * cloud calls and logging can be set up and verified. It also keeps two route strings and a
 * private request shape with a status and a terminal id.
 */
using System;
using Moq;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using FluentAssertions;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed class BraratroWebClientTests
{

    // ──────────────────────────── Fields ────────────────────────────
    private const string ConfigRoute = "/api/internal/kor/config";
    private const string StatusRoute = "/api/internal/kor/terminal/set-status";

    private readonly BraratroWebClient _sut;
    private readonly Mock<IPluginLogger> _loggerMock = new();
    private readonly Mock<ICloudApiClient> _cloudApiClientMock = new();

    // ────────────────────────── Constructor ─────────────────────────

    public BraratroWebClientTests()
    {
        // Setups added to the mocks after this point still reach the client, because Moq matches
        // setups when a call happens, not when Object is handed out.
        _sut = new BraratroWebClient(_cloudApiClientMock.Object, _loggerMock.Object);
    }

    /// <summary>
    /// Status has no initializer, so it stays null unless set.
    /// </summary>
    private class TestStatusRequest
    {
        public string Status { get; set; }
        public Guid TerminalId { get; set; }
    }

}
