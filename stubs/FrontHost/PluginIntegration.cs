// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using Brarovo.Front.Api;

namespace Brarovo.Front.Host
{
    public sealed class PluginIntegration : IPluginIntegrationService
    {
        private readonly string dataStorageDirectoryPath;

        public PluginIntegration(string dataStorageDirectoryPath)
        {
            this.dataStorageDirectoryPath = dataStorageDirectoryPath;
        }

        public string GetDataStorageDirectoryPath()
        {
            return dataStorageDirectoryPath;
        }
    }
}
