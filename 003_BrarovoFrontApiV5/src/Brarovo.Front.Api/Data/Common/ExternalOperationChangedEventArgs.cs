/*
 * Immutable event data saying whether an operation of a named service, belonging to a plugin
 * module, is registered, with Registered holding which case applies.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Common
{
    /// <summary>
    /// Event args for external operation code events
    /// </summary>
    [PublicAPI]
    public sealed class ExternalOperationChangedEventArgs
    {
        [PublicAPI]
        public int PluginModuleId { get; }
        [NotNull]
        [PublicAPI]
        public string ServiceName { get; }
        [NotNull]
        [PublicAPI]
        public string OperationName { get; }
        [PublicAPI]
        public bool Registered { get; }

        public ExternalOperationChangedEventArgs(int pluginModuleId, [NotNull] string serviceName, [NotNull] string operationName, bool registered)
        {
            // Only the two names are checked for null; the module id and the flag accept any
            // value, including zero or negative ids.
            if (serviceName == null) throw new ArgumentNullException(nameof(serviceName));
            if (operationName == null) throw new ArgumentNullException(nameof(operationName));
            PluginModuleId = pluginModuleId;
            ServiceName = serviceName;
            OperationName = operationName;
            Registered = registered;
        }
    }
}
