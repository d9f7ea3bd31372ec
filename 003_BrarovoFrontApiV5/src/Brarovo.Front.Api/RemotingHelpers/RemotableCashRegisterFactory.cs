/*
 * Wraps an ICashRegisterFactory for cross-domain use. Create builds a register through the wrapped
 * factory and returns a new RemotableCashRegister around it, so the caller gets a
 * marshal-by-reference wrapper rather than the register itself.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal sealed class RemotableCashRegisterFactory : RemotableDeviceFactory
	{
		private readonly ICashRegisterFactory cashRegisterFactory;

		public RemotableCashRegisterFactory([NotNull] ICashRegisterFactory cashRegisterFactory) : base(cashRegisterFactory)
		{
			if (cashRegisterFactory == null)
				throw new ArgumentNullException(nameof(cashRegisterFactory));
			this.cashRegisterFactory = cashRegisterFactory;
		}

		public RemotableCashRegister Create(Guid deviceId, CashRegisterSettings settings)
			=> new RemotableCashRegister(cashRegisterFactory.Create(deviceId, settings));
	}
}
