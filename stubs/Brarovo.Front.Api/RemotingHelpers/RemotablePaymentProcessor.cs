// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal sealed class RemotablePaymentProcessor : DisconnectableMarshalByRefObject
	{
		private readonly IPaymentProcessor paymentProcessor;

		public RemotablePaymentProcessor(IPaymentProcessor paymentProcessor)
		{
			if (paymentProcessor == null)
				throw new ArgumentNullException(nameof(paymentProcessor));
			this.paymentProcessor = paymentProcessor;
		}
	}
}
