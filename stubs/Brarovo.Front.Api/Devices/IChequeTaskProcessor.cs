// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.Devices
{
	public interface IChequeTaskProcessor
	{
		bool IsPrimary { get; }
		void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager);
		void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, IViewManager viewManager);
		BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);
		void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager);
		void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);
		void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);
		void AfterDoChequeAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager);
		void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager);
		void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager);
		void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);
		void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);
		void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager);
	}
}
