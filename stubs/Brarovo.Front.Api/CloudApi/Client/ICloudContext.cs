// Stand-in for Brarovo.Front.Api.CloudApi.Client, Front's client of the cloud web service: only what the plug-in and its tests use.
namespace Brarovo.Front.Api.CloudApi.Client
{
	public interface ICloudContext
	{
		bool IsConnected { get; }
	}
}
