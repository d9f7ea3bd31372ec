// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal sealed class RemotableScaleFactory : RemotableDeviceFactory
	{
		public RemotableScaleFactory(IScaleFactory scaleFactory) : base(scaleFactory)
		{
		}
	}
}
