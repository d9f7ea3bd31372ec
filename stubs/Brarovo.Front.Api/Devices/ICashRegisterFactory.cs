// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using Brarovo.Front.Api.Data.Device.Settings;

namespace Brarovo.Front.Api.Devices
{
	public interface ICashRegisterFactory : IDeviceFactory
	{
		ICashRegister Create(Guid deviceId, CashRegisterSettings settings);
	}
}
