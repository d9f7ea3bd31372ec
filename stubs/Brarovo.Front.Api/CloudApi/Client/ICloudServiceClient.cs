// Stand-in for Brarovo.Front.Api.CloudApi.Client, Front's client of the cloud web service: only what the plug-in and its tests use.
using System.Threading;
using System.Threading.Tasks;

namespace Brarovo.Front.Api.CloudApi.Client
{
	public interface ICloudServiceClient
	{
		Task<string> GetAsync(string route, CancellationToken cancellationToken);
	}
}
