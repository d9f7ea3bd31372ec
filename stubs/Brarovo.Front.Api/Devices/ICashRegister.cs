// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.Devices
{
	public interface ICashRegister : IDevice
	{
		CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService);
		CashRegisterResult GetCashRegisterData();
		CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager);
		CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task);
		CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager);
		CashRegisterResult PrintText(PrintTextTask task, IUser cashier);
		CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager);
		CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager);
		CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager);
		void OpenDrawer(IUser cashier, IViewManager viewManager);
		bool IsDrawerOpened();
		QueryInfoResult GetQueryInfo();
		DirectIoResult DirectIo(DirectIoTask task, IUser cashier);
		CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager);
		void CustomerDisplayIdle(TimeSpan timeToIdle);
		void CustomerDisplayText(CustomerDisplayTextTask task);
		CashRegisterDriverParameters GetCashRegisterDriverParameters();
	}
}
