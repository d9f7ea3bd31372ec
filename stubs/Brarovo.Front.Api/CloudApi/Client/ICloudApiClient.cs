// Stand-in for Brarovo.Front.Api.CloudApi.Client, Front's client of the cloud web service: only what the plug-in calls.
using System;

namespace Brarovo.Front.Api.CloudApi.Client
{
	public interface ICloudApiClient
	{
		TResponse CallWeb<TRequest, TResponse>(string route, TRequest request, CallSettings callSettings, Func<string, TResponse> deserialize)
			where TRequest : class
			where TResponse : class;

		void CallWeb<TRequest>(string route, TRequest request, CallSettings callSettings)
			where TRequest : class;
	}
}
