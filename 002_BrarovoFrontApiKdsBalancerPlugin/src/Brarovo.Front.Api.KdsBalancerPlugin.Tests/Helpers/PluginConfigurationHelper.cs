/*
 * Turns queue groups, queue types and terminals into a PluginConfiguration. It wraps them in a
 * KdsConfigResponse with Warning, Error and FormValidationError all false and passes that to
 * PluginConfiguration.CreateFrom. The overloads differ only in how the Data is supplied:
 * ready-made, as lists where null becomes empty, or as sequences converted to lists.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers
{
    using System.Collections.Generic;

    using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
    using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
    using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
    using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;

    internal static class PluginConfigurationHelper
    {
        /// <summary>
        /// Each list holds one default-constructed item; this data is meant for Create(Data), which
        /// removes index 0 of each converted collection afterwards.
        /// </summary>
        public static Data CreateEmptyConfigurationData()
        {
            return new Data
            {
                QueueGroups = new List<QueueGroup> { new QueueGroup() },
                QueueTypes = new List<QueueType> { new QueueType() },
                Terminals = new List<Terminal> { new Terminal() },
            };
        }

        public static PluginConfiguration Create(Data configurationData)
        {
            var config = new KdsConfigResponse
            {
                Warning = false,
                Error = false,
                FormValidationError = false,
                Data = configurationData,
            };

            var pluginConfiguration = PluginConfiguration.CreateFrom(config);

            // RemoveAt(0) needs each collection to hold at least one entry here; with
            // CreateEmptyConfigurationData's data it takes out the default-constructed items.
            pluginConfiguration.QueueTypes.RemoveAt(0);
            pluginConfiguration.Terminals.RemoveAt(0);
            pluginConfiguration.QueueGroups.RemoveAt(0);
            return pluginConfiguration;
        }

        /// <summary>
        /// Create() with no arguments and calls passing List arguments bind here, since
        /// List&lt;T&gt; matches these parameters exactly and the other overload needs its first
        /// argument.
        /// </summary>
        public static PluginConfiguration Create(
            List<QueueGroup> queueGroups = null,
            List<QueueType> queueTypes = null,
            List<Terminal> terminals = null)
        {
            var data = CreateData(queueGroups, queueTypes, terminals);

            var config = new KdsConfigResponse
            {
                Warning = false,
                Error = false,
                FormValidationError = false,
                Data = data,
            };

            var pluginConfiguration = PluginConfiguration.CreateFrom(config);
            return pluginConfiguration;
        }

        public static PluginConfiguration Create(
            IEnumerable<QueueGroup> queues,
            IEnumerable<QueueType> queueTypes = null,
            IEnumerable<Terminal> useTerminals = null)
        {
            // ToList yields List arguments, so this call binds to the List overload rather than
            // back to this one; null sequences stay null and become empty lists in CreateData.
            return Create(queues?.ToList(), queueTypes?.ToList(), useTerminals?.ToList());
        }

        private static Data CreateData(
            List<QueueGroup> queueGroups = null,
            List<QueueType> queueTypes = null,
            List<Terminal> terminals = null)
        {
            queueGroups = queueGroups ?? new List<QueueGroup>();
            queueTypes = queueTypes ?? new List<QueueType>();
            terminals = terminals ?? new List<Terminal>();

            var data = new Data
            {
                QueueGroups = queueGroups,
                QueueTypes = queueTypes,
                Terminals = terminals,
            };
            return data;
        }
    }
}
