/*
 * Base class for remotable device wrappers. It implements IDevice explicitly, forwarding each
 * member to the wrapped device, so those members are reachable only through an IDevice reference.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal abstract class RemotableDevice : DisconnectableMarshalByRefObject, IDevice
	{
		private readonly IDevice device;

		/// <summary>
		/// A subclass passes its specific device up to this constructor, so a null device is
		/// rejected before the subclass constructor body runs.
		/// </summary>
		protected RemotableDevice([NotNull] IDevice device)
		{
			if (device == null)
				throw new ArgumentNullException(nameof(device));
			this.device = device;
		}

		Guid IDevice.DeviceId => device.DeviceId;

		string IDevice.DeviceName => device.DeviceName;

		DeviceInfo IDevice.GetDeviceInfo() => device.GetDeviceInfo();

		void IDevice.Start() => device.Start();

		void IDevice.Stop() => device.Stop();

		void IDevice.Setup(DeviceSettings settings) => device.Setup(settings);

		void IDevice.RemoveDevice() => device.RemoveDevice();
	}
}
