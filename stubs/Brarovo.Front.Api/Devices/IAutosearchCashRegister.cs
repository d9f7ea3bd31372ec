// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;

namespace Brarovo.Front.Api.Devices
{
	public interface IAutosearchCashRegister
	{
		AutosearchDeviceSettingsResult SearchSettings(AutosearchDeviceSettingsTask task);
		ConfigureDeviceSettingsResult ConfigureSettings(ConfigureDeviceSettingsTask task);
	}
}
