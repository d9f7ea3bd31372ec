/*
 * Base class for remotable factory wrappers. It exposes the wrapped IDeviceFactory's code,
 * description and default settings as public properties, and subclasses such as
 * RemotableCashRegisterFactory add a typed Create method.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal abstract class RemotableDeviceFactory : DisconnectableMarshalByRefObject
	{
		private readonly IDeviceFactory deviceFactory;

		protected RemotableDeviceFactory([NotNull] IDeviceFactory deviceFactory)
		{
			if (deviceFactory == null)
				throw new ArgumentNullException(nameof(deviceFactory));
			this.deviceFactory = deviceFactory;
		}

		public string FactoryCode => deviceFactory.FactoryCode;

		public string Description => deviceFactory.Description;

		public DeviceSettings DefaultDeviceSettings => deviceFactory.DefaultDeviceSettings;
	}
}
