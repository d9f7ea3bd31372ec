// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;

namespace Brarovo.Front.Api.Extensions
{
	public static class ServiceProviderExtensions
	{
		public static T GetService<T>(this IServiceProvider services) where T : class
		{
			return (T)services.GetService(typeof(T));
		}
	}
}
