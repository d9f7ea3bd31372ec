/*
 * Keeps the plugin configuration as JSON in config.json inside the plugin's data storage
 * directory. TryInitConfigurationFile must succeed first, because it sets _filePath. Until then,
 * reads return null and writes do nothing. Read and write failures are logged and swallowed, and a
 * failed read returns null, so callers see null both for a missing file and for an unreadable one.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class FileConfigurationService : IFileConfigurationService
{
    public FileConfigurationService(IPluginLogger logger, IPluginContextService pluginContextService)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));

        _logger = logger;
        _pluginContextService = pluginContextService;
    }


    /// <summary>
    /// Creates the directory if it is absent; an existing directory is left as it is. On any
    /// exception, _filePath stays unchanged, and the method returns false after logging.
    /// </summary>
    public bool TryInitConfigurationFile()
    {
        try
        {
            var directoryPath = _pluginContextService.GetDataStorageDirectoryPath();
            Directory.CreateDirectory(directoryPath);
            _filePath = Path.Combine(directoryPath, ConfigurationFileName);
            return true;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Couldn't initialize the configuration file.");
            return false;
        }
    }


    public PluginConfiguration GetConfigurationFromFile()
    {
        // A file that is not there yet is not an error; the method returns null without logging.
        if (_filePath == null || !File.Exists(_filePath))
        {
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<PluginConfiguration>(File.ReadAllText(_filePath), s_SerializerSettings);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, $"Couldn't read the configuration file [{_filePath}].");
            return null;
        }
    }


    public void UpdateConfigurationFile(PluginConfiguration configuration)
    {
        if (_filePath == null)
        {
            return;
        }

        try
        {
            // Overwrites the whole file with the serialized configuration; nothing is merged with
            // the earlier content.
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(configuration, s_SerializerSettings));
        }
        catch (Exception ex)
        {
            _logger.Error(ex, $"Couldn't write the configuration file [{_filePath}].");
        }
    }


    private const string ConfigurationFileName = "config.json";

    private readonly IPluginLogger _logger;
    private readonly IPluginContextService _pluginContextService;

    /// <summary>
    /// Set only by TryInitConfigurationFile; null means the file location is not yet known.
    /// </summary>
    private string _filePath;

    /// <summary>
    /// Lets Json.NET call PluginConfiguration's private parameterless constructor when reading the
    /// file.
    /// </summary>
    private static readonly JsonSerializerSettings s_SerializerSettings =
        new() { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor };
}
