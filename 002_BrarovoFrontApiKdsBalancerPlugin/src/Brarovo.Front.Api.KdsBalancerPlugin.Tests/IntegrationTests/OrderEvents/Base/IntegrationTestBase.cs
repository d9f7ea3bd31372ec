/*
 * Builds the plug-in's service collection through Plugin.CreateServices, then swaps the plugin
 * context service and the database context for test doubles. Helpers let a test replace the cloud
 * client, copy a config file into the plug-in's data directory, and prepare the Razor and print
 * templates. The provider is built lazily on the first GetService call, so all collection changes
 * belong before that call.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.OrderEvents.Base;

/// <summary>
/// The plug-in composed as its entry class composes it, with Front replaced by <see cref="PluginContextServiceMock"/>
/// and the database by the fixture's.
/// </summary>
public abstract class IntegrationTestBase
{
    private readonly IServiceCollection _services;
    private ServiceProvider? _provider;

    protected IntegrationTestBase(IntegrationFixture integrationFixture)
    {
        var settings = new PluginSettings("KdsBalancerPlugin", BalancingMode.MinByOrderAmount, [], "SpecGrillTemplate.cshtml",
            "PickListTemplate.cshtml", 0, false, true, 60, true, LogLevel.Information, 24, new CacheClearingSettings(0, 0));
        // Front's provider answers only ICloudServiceFactory, with an empty mock.
        var front = Mock.Of<IServiceProvider>(f => f.GetService(typeof(ICloudServiceFactory)) == Mock.Of<ICloudServiceFactory>());
        _services = Plugin.CreateServices(settings, integrationFixture.LoggerMock.Object, front);
        // Drops the production registrations, so the test registrations added next are the ones
        // resolved.
        TestHelper.RemoveFirstServiceOfType<IPluginContextService>(_services);
        TestHelper.RemoveFirstServiceOfType<IDbContext>(_services);
        _services.AddSingleton<PluginContextServiceMock>();
        // Both registrations resolve to the same singleton, so a test can fetch
        // PluginContextServiceMock to drive it while the plug-in sees that same instance.
        _services.AddSingleton<IPluginContextService>(sp => sp.GetRequiredService<PluginContextServiceMock>());
        _services.AddSingleton(integrationFixture.DbContext);
        // Each resolution asks IConfigurationManager for the configuration again, instead of
        // keeping one instance.
        _services.AddTransient(sp => sp.GetRequiredService<IConfigurationManager>().GetConfiguration());
    }

    protected T GetService<T>() where T : notnull
        => (_provider ??= _services.BuildServiceProvider()).GetRequiredService<T>();

    /// <summary>The cloud web service answers nothing, so the configuration comes from config.json.</summary>
    protected void SetupCloudApiClient()
    {
        // Must run before the first GetService, since it edits the collection that the lazy
        // provider is built from.
        TestHelper.RemoveFirstServiceOfType<ICloudApiClient>(_services);
        _services.AddSingleton(Mock.Of<ICloudApiClient>());
    }

    protected void LoadConfigFile(string fileName)
    {
        // Resolving here builds the provider, so SetupCloudApiClient must be called beforehand.
        var directory = GetService<IPluginContextService>().GetDataStorageDirectoryPath();
        Directory.CreateDirectory(directory);
        File.Copy(Path.Combine(AppContext.BaseDirectory, fileName), Path.Combine(directory, "config.json"), true);
    }

    protected void RegisterRazorEngine()
        => GetService<IRazorRunnerService>().UpdateRazorAssemblyReference(
            typeof(Plugin).Assembly.ManifestModule.Name, [typeof(PluginContext).Assembly.ManifestModule.Name]);

    protected void AddPrintTemplates() => GetService<PrintDocumentGenerator>().CompileTemplates();
}
