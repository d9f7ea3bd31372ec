// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.IO;
using Brarovo.Front.Api;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin;
using Brarovo.Front.Api.RemotingHelpers;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// The stand-in Front: FrontHost [dataFolder] (default ./front-data). It initializes PluginContext with
    /// in-memory services, creates the plug-in, then reads commands from standard input, one a line.
    /// </summary>
    internal static class Program
    {
        private static volatile bool shutdownRequested;

        private static int Main(string[] args)
        {
            var dataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "front-data");
            Directory.CreateDirectory(dataFolder);
            var log = new ConsoleLog();
            var world = World.Load(Path.Combine(AppContext.BaseDirectory, "front.json"));
            using var notifications = new Notifications(log);
            var store = new FrontStore(notifications);
            var operations = new FrontOperations(store, world, log);
            var cloudApiClient = new CloudApiClient(dataFolder, log);

            // Only the host sets this; without it, disposing a subscription made through the facade throws.
            DisconnectableMarshalByRefObject.Disconnect = _ => true;
            var services = new HostServices();
            services.Add<IOperationService>(new OperationServiceFacade(OperationProxy.Create(operations)));
            services.Add<INotificationService>(notifications);
            services.Add<IPluginIntegrationService>(new PluginIntegration(dataFolder));
            services.Add<ICloudApiClient>(cloudApiClient);
            services.Add<ICloudServiceFactory>(cloudApiClient);
            services.Add<ICloudContext>(cloudApiClient);
            PluginContext.Initialize(services, () => shutdownRequested = true, log);
            Console.WriteLine($"Front stand-in: data folder {dataFolder}, cloud configuration {Path.Combine(dataFolder, CloudApiClient.ConfigFileName)}");

            // Front gives each plug-in its own configuration file: the .dll.config beside the plug-in's dll.
            AppContext.SetData("APP_CONFIG_FILE", typeof(Plugin).Assembly.Location + ".config");
            // Front creates the plug-in's entry class here, after PluginContext.Initialize, and disposes it on quit.
            IDisposable plugin = new Plugin();

            var commands = new Commands(store, operations, world);
            string line;
            while (!commands.QuitRequested && !shutdownRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                if (line.TrimStart().StartsWith('#'))
                {
                    continue;
                }

                try
                {
                    commands.Execute(line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine($"  error: {e.GetType().Name}: {e.Message}");
                }
            }

            notifications.Flush();
            plugin?.Dispose();
            PluginContext.Uninitialize();
            Console.WriteLine("Front stand-in: plug-in disposed, exiting.");
            return 0;
        }
    }
}
