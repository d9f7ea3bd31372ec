// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;

namespace Brarovo.Front.Api.Devices
{
	public interface IDevice
	{
		Guid DeviceId { get; }
		string DeviceName { get; }
		DeviceInfo GetDeviceInfo();
		void Start();
		void Stop();
		void Setup(DeviceSettings settings);
		void RemoveDevice();
	}
}
