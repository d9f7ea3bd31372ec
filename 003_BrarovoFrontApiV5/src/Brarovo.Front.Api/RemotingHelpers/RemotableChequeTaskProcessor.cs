/*
 * Wraps an IChequeTaskProcessor so the hooks that run before and after cash register operations
 * can be called across application domains. Every member forwards its arguments to the wrapped
 * processor unchanged and returns its result. The wrapper keeps no state beyond the reference to
 * the processor.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.RemotingHelpers
{
	/// <summary>
	/// Unlike the device wrappers, this class derives directly from
	/// DisconnectableMarshalByRefObject, so it is not an IDevice.
	/// </summary>
	internal sealed class RemotableChequeTaskProcessor : DisconnectableMarshalByRefObject
	{
		private readonly IChequeTaskProcessor chequeTaskProcessor;

		public RemotableChequeTaskProcessor([NotNull] IChequeTaskProcessor chequeTaskProcessor)
		{
			if (chequeTaskProcessor == null)
				throw new ArgumentNullException(nameof(chequeTaskProcessor));

			this.chequeTaskProcessor = chequeTaskProcessor;
		}

		/// <summary>
		/// The value is read from the wrapped processor on every access, not stored.
		/// </summary>
		public bool IsPrimary => chequeTaskProcessor.IsPrimary;

		public void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager)
			=> chequeTaskProcessor.BeforePayIn(device, sumToPayIn, isCloseSession, cashier, viewManager);

		/// <summary>
		/// sumToPayOut is passed by ref, so any value the wrapped processor assigns reaches the
		/// caller's variable. For example, a requested 500 that the processor lowers to 300 comes
		/// back to the caller as 300.
		/// </summary>
		public void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession,
			IUser cashier, IViewManager viewManager)
			=> chequeTaskProcessor.BeforePayOut(device, availableSum, ref sumToPayOut, isCloseSession, cashier, viewManager);

		/// <summary>
		/// The BeforeDoChequeActionResult is passed back exactly as the wrapped processor produced
		/// it; this wrapper neither inspects nor alters it.
		/// </summary>
		public BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions,
			IViewManager viewManager)
			=> chequeTaskProcessor.BeforeDoChequeAction(chequeTask, device, chequeExtensions, viewManager);

		public void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager)
			=> chequeTaskProcessor.BeforeZReport(device, cashRest, authUser, viewManager);

		public void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
			=> chequeTaskProcessor.BeforeXReport(device, authUser, viewManager);

		public void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
			=> chequeTaskProcessor.BeforeOpenSession(device, authUser, viewManager);

		/// <summary>
		/// The After hooks receive the PostResult of the finished operation. Its type is written
		/// with its namespace because only Data.Device is imported, not its Results sub-namespace.
		/// </summary>
		public void AfterDoChequeAction(ChequeTask chequeTask, Data.Device.Results.PostResult result, ICashRegisterInfo device, IViewManager viewManager)
			=> chequeTaskProcessor.AfterDoChequeAction(chequeTask, result, device, viewManager);

		public void AfterZReport(ICashRegisterInfo device, Data.Device.Results.PostResult result, IUser authUser, IViewManager viewManager)
			=> chequeTaskProcessor.AfterZReport(device, result, authUser, viewManager);

		public void AfterXReport(ICashRegisterInfo device, Data.Device.Results.PostResult result, IViewManager viewManager)
			=> chequeTaskProcessor.AfterXReport(device, result, viewManager);

		public void AfterPayIn(ICashRegisterInfo device, decimal sum, Data.Device.Results.PostResult result, IViewManager viewManager)
			=> chequeTaskProcessor.AfterPayIn(device, sum, result, viewManager);

		public void AfterPayOut(ICashRegisterInfo device, decimal sum, Data.Device.Results.PostResult result, IViewManager viewManager)
			=> chequeTaskProcessor.AfterPayOut(device, sum, result, viewManager);

		public void AfterOpenSession(ICashRegisterInfo device, Data.Device.Results.PostResult result, IViewManager viewManager)
			=> chequeTaskProcessor.AfterOpenSession(device, result, viewManager);
	}
}
