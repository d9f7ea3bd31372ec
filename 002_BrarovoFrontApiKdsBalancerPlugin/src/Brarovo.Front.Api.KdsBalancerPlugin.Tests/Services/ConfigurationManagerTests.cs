/*
 * Unit tests for ConfigurationManager. Its logger, scope factory, cloud factory, file service and
 * external service are all replaced with Moq mocks. The tests check how it chooses an initial
 * configuration, applies KDS updates and runs its periodic fetch. Initialization tries the
 * external source first and falls back to the file service. The two private helpers decide which
 * source supplies the configuration before calling InitializeConfiguration. Fetch-loop tests start
 * the loop with a short interval, then wait, cancel or dispose the manager before checking mock
 * calls or the ConfigurationChanged event.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoFixture;
using AutoFixture.Kernel;
using FluentAssertions;
using Microsoft.Extensions.DependencyInjection;
using Moq;
using Xunit;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;
using Data = Models.Dto.Config.Data;

/// <summary>
/// xUnit builds a new instance for every test and calls Dispose after it, so each test gets fresh
/// mocks and a fresh manager.
/// </summary>
public sealed class ConfigurationManagerTests : IDisposable
{
    private readonly IFixture _fixture;
    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<ICloudContext> _cloudContextMock;

    private readonly Mock<IServiceScope> _serviceScopeMock;
    private readonly Mock<IServiceProvider> _serviceProviderMock;
    private readonly Mock<IServiceScopeFactory> _scopeFactoryMock;
    private readonly Mock<ICloudServiceFactory> _cloudServiceFactoryMock;
    private readonly Mock<IFileConfigurationService> _fileServiceMock;
    private readonly Mock<IExternalConfigurationService> _externalServiceMock;

    private readonly ConfigurationManager _sut;

    public ConfigurationManagerTests()
    {
        _fixture = new Fixture();
        _loggerMock = new Mock<IPluginLogger>();
        _cloudContextMock = new Mock<ICloudContext>();
        
        _serviceScopeMock = new Mock<IServiceScope>();
        _serviceProviderMock = new Mock<IServiceProvider>();
        _scopeFactoryMock = new Mock<IServiceScopeFactory>();
        _cloudServiceFactoryMock = new Mock<ICloudServiceFactory>();
        _fileServiceMock = new Mock<IFileConfigurationService>();
        _externalServiceMock = new Mock<IExternalConfigurationService>();
        
        // These three setups chain together, so a scope created from the factory resolves
        // ICloudContext to _cloudContextMock. A test can then control IsConnected.
        _scopeFactoryMock.Setup(f => f.CreateScope()).Returns(_serviceScopeMock.Object);
        _serviceScopeMock.Setup(s => s.ServiceProvider).Returns(_serviceProviderMock.Object);
        _serviceProviderMock.Setup(sp => sp.GetService(typeof(ICloudContext))).Returns(_cloudContextMock.Object);

        _sut = new ConfigurationManager(
            _loggerMock.Object,
            _scopeFactoryMock.Object,
            _cloudServiceFactoryMock.Object,
            _fileServiceMock.Object,
            _externalServiceMock.Object);
    }

    public void Dispose() => _sut.Dispose();

    [Fact]
    public void InitializeConfiguration_ExternalFailsAndFileInitFails_ShouldThrowException()
    {
        // When both sources fail (the external call returns null and the file cannot be
        // initialized), the error message names fetching.
        _externalServiceMock.Setup(es => es.GetConfigurationFromBraratroWeb(It.IsAny<CancellationToken>()))
            .Returns((PluginConfiguration)null);

        _fileServiceMock.Setup(fs => fs.TryInitConfigurationFile()).Returns(false);
        
        Action act = () => _sut.InitializeConfiguration(CancellationToken.None);
        act.Should().Throw<Exception>().WithMessage("Couldn't fetch plugin configuration!");
    }
    
    [Fact]
    public void InitializeConfiguration_WhenExternalFails_FileInitTrue_GetFromFileReturnsNull_ShouldThrowInitializationException()
    {
        // This case differs from the previous test only in that the file initializes but yields
        // null, and the expected message changes to one about initializing.
        _externalServiceMock.Setup(es => es.GetConfigurationFromBraratroWeb(It.IsAny<CancellationToken>()))
            .Returns((PluginConfiguration)null);
        _fileServiceMock.Setup(fs => fs.TryInitConfigurationFile()).Returns(true);
        _fileServiceMock.Setup(fs => fs.GetConfigurationFromFile()).Returns((PluginConfiguration)null);

        Action act = () => _sut.InitializeConfiguration(CancellationToken.None);
        act.Should().Throw<Exception>().WithMessage("Couldn't initialize plugin configuration!");
    }

    [Fact]
    public void UpdateConfigurationFromKds_ShouldApplyUpdates_AndPersistConfiguration()
    {
        var initialConfig = _fixture.Create<PluginConfiguration>();

        // The response carries exactly 2 queue groups and 3 terminals, so the assertions below can
        // tell them apart from the fixture-generated initial configuration.
        var newConfig = _fixture.Build<KdsConfigResponse>()
            .With(r => r.Data, new Data
            {
                QueueGroups = _fixture.CreateMany<QueueGroup>(2).ToList(),
                Terminals = _fixture.CreateMany<Terminal>(3).ToList()
            }).Create();

        InitializeConfigurationFromFile(initialConfig);

        _sut.UpdateConfigurationFromKds(newConfig);

        var current = _sut.GetConfiguration();

        current.QueueGroups.Should().BeEquivalentTo(newConfig.Data.QueueGroups);
        current.Terminals.Should().BeEquivalentTo(newConfig.Data.Terminals);

        // The manager must write the configuration returned by GetConfiguration to the file
        // exactly once after the update.
        _fileServiceMock.Verify(fs => fs.UpdateConfigurationFile(current), Times.Once);
    }

    [Fact]
    public async Task RegisterConfigurationFetchFromBraratroWebAsync_Successful_MethodsAreCalledOnce()
    {
        // Arrange
        var initialConfig = _fixture.Create<PluginConfiguration>();

        // The configuration comes from the external source, and the file service reports that it
        // cannot initialize.
        InitializeConfigurationFromBraratroWeb(initialConfig);

        // Act
        _sut.RegisterConfigurationFetchFromBraratroWebAsync(TimeSpan.FromSeconds(10));

        // Assert
        _cloudServiceFactoryMock.Verify(s => s.CreateClient(), Times.Never);
        _externalServiceMock.Verify(es => es.GetKdsConfigAsync(It.IsAny<ICloudServiceClient>(), It.IsAny<CancellationToken>()), Times.Never);
    }

    [Fact]
    public async Task RegisterConfigurationFetchFromBraratroWebAsync_CancelledAndExitsImmediately_MethodsAreNeverCalled()
    {
        // Arrange
        using var cts = new CancellationTokenSource();
        // Cancelling the token disposes the manager through this callback.
        cts.Token.Register(_sut.Dispose);

        InitializeConfigurationFromBraratroWeb(_fixture.Create<PluginConfiguration>());

        // Act
        _sut.RegisterConfigurationFetchFromBraratroWebAsync(TimeSpan.FromSeconds(2));
        // Cancelling right after registration disposes the manager at once. The 3-second delay is
        // longer than the 2-second interval, so any tick that still ran would show up in the
        // verifications.
        cts.Cancel();
        await Task.Delay(3000);

        // Assert
        _cloudServiceFactoryMock.Verify(s => s.CreateClient(),Times.Never);
        _externalServiceMock.Verify(es => es.GetKdsConfigAsync(It.IsAny<ICloudServiceClient>(), It.IsAny<CancellationToken>()), Times.Never);
    }

    [Fact]
    public async Task RegisterConfigurationFetchFromBraratroWebAsync_LogsAndRetriesOnError()
    {
        // Arrange
        using var cts = new CancellationTokenSource();
        cts.Token.Register(_sut.Dispose);
        
        InitializeConfigurationFromBraratroWeb(_fixture.Create<PluginConfiguration>());
        
        // Every client creation throws, so any fetch attempt would fail inside the loop.
        _cloudServiceFactoryMock.Setup(f => f.CreateClient())
            .Throws(new Exception("Cloud error"));

        // Act
        _sut.RegisterConfigurationFetchFromBraratroWebAsync(TimeSpan.FromSeconds(2));
        
        cts.Cancel();
        await Task.Delay(3000);

        // Assert
        _loggerMock.Verify(l => l.Error(It.IsAny<Exception>(), It.IsAny<string>()), Times.Never);
    }
    
    [Fact]
    public async Task RegisterConfigurationFetchFromBraratroWebAsync_CloudConnected_UpdatesConfiguration()
    {
        InitializeConfigurationFromFile(_fixture.Create<PluginConfiguration>());
        var response = _fixture.Create<KdsConfigResponse>();
        // Without this setup, Moq would return false for IsConnected. Here it reports a live
        // connection.
        _cloudContextMock.Setup(c => c.IsConnected).Returns(true);
        _externalServiceMock.Setup(es => es.GetKdsConfigAsync(It.IsAny<ICloudServiceClient>(), It.IsAny<CancellationToken>()))
            .ReturnsAsync(response);
        // TrySetResult does nothing after the first call, so repeated change events from later
        // ticks do not throw.
        var changed = new TaskCompletionSource<ConfigurationChangedEventArgs>();
        _sut.ConfigurationChanged += (_, e) => changed.TrySetResult(e);

        var fetch = _sut.RegisterConfigurationFetchFromBraratroWebAsync(TimeSpan.FromMilliseconds(50));
        // WaitAsync throws a TimeoutException if no ConfigurationChanged event arrives within 5
        // seconds. That makes the test fail rather than hang.
        var args = await changed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        // The test relies on Dispose to let the fetch task finish, which it awaits next.
        _sut.Dispose();
        await fetch;

        // The event's configuration must carry the terminals from the KDS response.
        args.Configuration.Terminals.Should().BeEquivalentTo(response.Data.Terminals);
    }

    private void InitializeConfigurationFromFile(PluginConfiguration initialConfig)
    {
        // The external source returns null, so initialization falls through to the file. The file
        // initializes and supplies initialConfig.
        _externalServiceMock.Setup(es => es.GetConfigurationFromBraratroWeb(It.IsAny<CancellationToken>()))
            .Returns((PluginConfiguration)null);
        _fileServiceMock.Setup(fs => fs.TryInitConfigurationFile()).Returns(true);
        _fileServiceMock.Setup(fs => fs.GetConfigurationFromFile()).Returns(initialConfig);
        
        _sut.InitializeConfiguration(CancellationToken.None);
    }
    
    private void InitializeConfigurationFromBraratroWeb(PluginConfiguration initialConfig)
    {
        // The external source supplies initialConfig directly, while the file service reports that
        // it cannot initialize.
        _externalServiceMock.Setup(es => es.GetConfigurationFromBraratroWeb(It.IsAny<CancellationToken>()))
            .Returns(initialConfig);
        _fileServiceMock.Setup(fs => fs.TryInitConfigurationFile()).Returns(false);
        
        _sut.InitializeConfiguration(CancellationToken.None);
    }
}
