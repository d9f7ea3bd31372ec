// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api;
using Brarovo.Front.Api.CloudApi.Client;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// Stand-in for the cloud web service, reached through Front's cloud client. It serves the KDS configuration
    /// from kds-config.json in the data folder (copied there from beside the program on first start) and records
    /// terminal status changes in that file.
    /// </summary>
    public sealed class CloudApiClient : ICloudApiClient, ICloudServiceFactory, ICloudServiceClient, ICloudContext
    {
        public const string ConfigRoute = "/api/internal/kor/config";
        public const string SetTerminalStatusRoute = "/api/internal/kor/terminal/set-status";
        public const string ConfigFileName = "kds-config.json";

        private static readonly JsonNodeOptions CaseInsensitive = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        private readonly object sync = new object();
        private readonly string configPath;
        private readonly ILog log;

        public CloudApiClient(string dataFolder, ILog log)
        {
            this.log = log;
            configPath = Path.Combine(dataFolder, ConfigFileName);
            if (!File.Exists(configPath))
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, ConfigFileName), configPath);
            }
        }

        /// <summary>Front is connected to the cloud while the stand-in runs.</summary>
        public bool IsConnected => true;

        public ICloudServiceClient CreateClient() => this;

        public Task<string> GetAsync(string route, CancellationToken cancellationToken)
        {
            return Task.FromResult(CallWeb<object, string>(route, null, null, json => json));
        }

        public TResponse CallWeb<TRequest, TResponse>(string route, TRequest request, CallSettings callSettings, Func<string, TResponse> deserialize)
            where TRequest : class
            where TResponse : class
        {
            log.Info($"Cloud stand-in: {route}");
            if (route != ConfigRoute)
            {
                throw new NotSupportedException($"The cloud stand-in does not serve {route}.");
            }

            lock (sync)
            {
                return deserialize(File.ReadAllText(configPath));
            }
        }

        /// <summary>Set-status: the request's TerminalCode and Status become the terminal's isActive.</summary>
        public void CallWeb<TRequest>(string route, TRequest request, CallSettings callSettings)
            where TRequest : class
        {
            var body = JsonNode.Parse(JsonSerializer.Serialize(request), CaseInsensitive);
            log.Info($"Cloud stand-in: {route} {body.ToJsonString()}");
            if (route != SetTerminalStatusRoute)
            {
                throw new NotSupportedException($"The cloud stand-in does not serve {route}.");
            }

            var code = (string)body["TerminalCode"];
            lock (sync)
            {
                var config = JsonNode.Parse(File.ReadAllText(configPath), CaseInsensitive);
                var terminal = config["Data"]["Terminals"].AsArray().FirstOrDefault(t => (string)t["code"] == code)
                               ?? throw new InvalidOperationException($"The cloud stand-in has no terminal {code}.");
                terminal["isActive"] = (bool)body["Status"];
                File.WriteAllText(configPath, config.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }
}
