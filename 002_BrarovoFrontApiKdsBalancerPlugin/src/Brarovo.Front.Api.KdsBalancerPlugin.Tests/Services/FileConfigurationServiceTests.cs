/*
 * Tests FileConfigurationService against a fresh temp directory for each test instance. The
 * context mock points the service's data storage path at that directory, and Dispose deletes it
 * afterwards. Reads are checked before and after TryInitConfigurationFile, with config.json
 * written straight to disk. Writes through UpdateConfigurationFile are compared with Newtonsoft
 * serialization using the same settings. Without initialization, reading returns null, and
 * updating neither throws nor creates the file.
 */
using System;
using System.IO;
using AutoFixture;
using FluentAssertions;
using Moq;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed class FileConfigurationServiceTests : IDisposable
{
    private readonly string _tempDir;
    private readonly Fixture _fixture;
    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<IPluginContextService> _contextServiceMock;
    private readonly FileConfigurationService _sut;

    public FileConfigurationServiceTests()
    {
        _fixture = new Fixture();
        _loggerMock = new Mock<IPluginLogger>();
        _contextServiceMock = new Mock<IPluginContextService>();
        // Format "N" gives 32 hex digits without hyphens, so each instance gets a directory name
        // of its own.
        _tempDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        // Every call returns the same temp path, so the service and the tests resolve config.json
        // in one place.
        _contextServiceMock
            .Setup(x => x.GetDataStorageDirectoryPath())
            .Returns(_tempDir);

        _sut = new FileConfigurationService(_loggerMock.Object, _contextServiceMock.Object);
    }

    public void Dispose()
    {
        // The directory name is new for each instance, so it exists only if initialization or a
        // test created it. The recursive delete removes config.json along with it.
        if (Directory.Exists(_tempDir))
        {
            Directory.Delete(_tempDir, recursive: true);
        }
    }

    [Fact]
    public void GetConfigurationFromFile_ShouldReturnNull_IfNotInitialized()
    {
        var result = _sut.GetConfigurationFromFile();

        result.Should().BeNull();
    }

    [Fact]
    public void GetConfigurationFromFile_ShouldReturnObject_WhenValidJson()
    {
        _sut.TryInitConfigurationFile();
        var expectedConfig = _fixture.Create<PluginConfiguration>();
        // The file is written after initialization, so its content replaces anything the init step
        // may have put there.
        File.WriteAllText(
            Path.Combine(_tempDir, "config.json"),
            JsonConvert.SerializeObject(expectedConfig, PluginConfigurationPrivateCtorSettings));

        var result = _sut.GetConfigurationFromFile();

        result.Should().BeEquivalentTo(expectedConfig);
    }

    [Fact]
    public void UpdateConfigurationFile_ShouldWriteFile_WhenInitialized()
    {
        _sut.TryInitConfigurationFile();
        var testConfig = _fixture.Create<PluginConfiguration>();

        _sut.UpdateConfigurationFile(testConfig);

        var fileContent = File.ReadAllText(Path.Combine(_tempDir, "config.json"));
        // The comparison is an exact string match, so the service's output must match this
        // serializer call character for character.
        fileContent.Should().Be(JsonConvert.SerializeObject(testConfig, PluginConfigurationPrivateCtorSettings));
    }

    [Fact]
    public void UpdateConfigurationFile_ShouldDoNothing_WhenNotInitialized()
    {
        var cfg = _fixture.Create<PluginConfiguration>();

        var act = () => _sut.UpdateConfigurationFile(cfg);

        act.Should().NotThrow();
        // Checking the path, not just the absence of an exception, shows that the call wrote
        // nothing.
        System.IO.File.Exists(Path.Combine(_tempDir, "config.json")).Should().BeFalse();
    }

    /// <summary>
    /// ConstructorHandling only matters when deserializing. It lets Newtonsoft use a non-public
    /// parameterless constructor, and it changes nothing on serialize.
    /// </summary>
    private static readonly JsonSerializerSettings PluginConfigurationPrivateCtorSettings =
        new() { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor };
}
