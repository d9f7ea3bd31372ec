// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Host
{
    /// <summary>The services Front hands to PluginContext.Initialize; any other service is null.</summary>
    public sealed class HostServices : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Add<T>(T service) where T : class
        {
            services.Add(typeof(T), service);
        }

        public object GetService(Type serviceType)
        {
            return services.GetValueOrDefault(serviceType);
        }
    }
}
