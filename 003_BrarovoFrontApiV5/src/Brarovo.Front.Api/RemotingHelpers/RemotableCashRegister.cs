/*
 * Wraps an ICashRegister in a marshal-by-reference object so a caller in another application
 * domain can drive the register through a proxy. Most members forward their arguments unchanged to
 * the wrapped register and return its result; exceptions the register throws pass straight
 * through. The FFD and autosearch members first cast the register to IFfdCashRegister or
 * IAutosearchCashRegister and throw NotSupportedException when it lacks that interface. The two
 * Is… methods let a caller test for those interfaces beforehand. The IDevice members come from
 * RemotableDevice, which wraps the same instance.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal sealed class RemotableCashRegister : RemotableDevice
	{
		/// <summary>
		/// This is the same object the base class holds as IDevice, kept here with the
		/// ICashRegister type for the register-specific calls.
		/// </summary>
		private ICashRegister cashRegister;

		public RemotableCashRegister([NotNull] ICashRegister cashRegister)
			: base(cashRegister)
		{
			if (cashRegister == null)
				throw new ArgumentNullException(nameof(cashRegister));
			this.cashRegister = cashRegister;
		}

		/// <summary>
		/// From here through GetCashRegisterDriverParameters, each method is a direct pass-through
		/// to the wrapped register with no checks of its own.
		/// </summary>
		public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService)
			=> cashRegister.DoCheque(chequeTask, viewManager, context, operationService);

		public CashRegisterResult GetCashRegisterData()
			=> cashRegister.GetCashRegisterData();

		public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
			=> cashRegister.DoZReport(cafeSession, task, cashier, viewManager);

		public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
			=> cashRegister.GetCashRegisterStatus(task);

		public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
			=> cashRegister.DoXReport(task, cashier, viewManager);

		public CashRegisterResult PrintText(PrintTextTask task, IUser cashier)
			=> cashRegister.PrintText(task, cashier);

		public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
			=> cashRegister.DoOpenSession(task, cashier, viewManager);

		public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
			=> cashRegister.DoPayIn(task, cashier, viewManager);

		public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
			=> cashRegister.DoPayOut(task, cashier, viewManager);

		public void OpenDrawer(IUser cashier, IViewManager viewManager)
			=> cashRegister.OpenDrawer(cashier, viewManager);

		public bool IsDrawerOpened()
			=> cashRegister.IsDrawerOpened();

		public QueryInfoResult GetQueryInfo()
			=> cashRegister.GetQueryInfo();

		public DirectIoResult DirectIo(DirectIoTask task, IUser cashier)
			=> cashRegister.DirectIo(task, cashier);

		public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
			=> cashRegister.DoBillCheque(billTask, viewManager);

		public void CustomerDisplayIdle(TimeSpan timeToIdle)
			=> cashRegister.CustomerDisplayIdle(timeToIdle);

		public void CustomerDisplayText(CustomerDisplayTextTask task)
			=> cashRegister.CustomerDisplayText(task);

		public CashRegisterDriverParameters GetCashRegisterDriverParameters()
			=> cashRegister.GetCashRegisterDriverParameters();

		/// <summary>
		/// If the register does not implement IFfdCashRegister, GetFfdCashRegister throws
		/// NotSupportedException; IsFfdInterfaceSuppored reports that case without calling the
		/// register.
		/// </summary>
		public CheckFfd12MarkingResult CheckFfd12Marking(CheckFfd12MarkingTask task, IUser cashier)
		{
			return GetFfdCashRegister().CheckFfd12Marking(task, cashier);
		}

		public FiscalTagsResult GetDocumentFiscalTags(GetFiscalTagsTask task, IUser cashier)
		{
			return GetFfdCashRegister().GetDocumentFiscalTags(task, cashier);
		}

		/// <summary>
		/// The cast is repeated on every call rather than cached. A register without
		/// IAutosearchCashRegister makes this method, and ConfigureSettings below, throw
		/// NotSupportedException.
		/// </summary>
		public AutosearchDeviceSettingsResult SearchSettings(AutosearchDeviceSettingsTask task)
		{
			var autosearchCashRegister = cashRegister as IAutosearchCashRegister;
			if (autosearchCashRegister == null)
				throw new NotSupportedException("Interface IAutosearchDevice not supported");

			return autosearchCashRegister.SearchSettings(task);
		}

		public ConfigureDeviceSettingsResult ConfigureSettings(ConfigureDeviceSettingsTask task)
		{
			var autosearchCashRegister = cashRegister as IAutosearchCashRegister;
			if (autosearchCashRegister == null)
				throw new NotSupportedException("Interface IAutosearchDevice not supported");

			return autosearchCashRegister.ConfigureSettings(task);
		}

		/// <summary>
		/// CheckFfd12Marking, GetDocumentFiscalTags and both correction methods route through here,
		/// so on a register without FFD support they all fail in the same way.
		/// </summary>
		private IFfdCashRegister GetFfdCashRegister()
		{
			var ffdCashRegister = cashRegister as IFfdCashRegister;
			if (ffdCashRegister == null)
				throw new NotSupportedException("Interface IFfdCashRegister not supported");

			return ffdCashRegister;
		}

		/// <summary>
		/// This method returns nothing, so the caller learns of success only by the absence of an
		/// exception.
		/// </summary>
		public void DoFfd10Correction(Ffd10CorrectionTask task, IUser cashier, IViewManager viewManager)
		{
			GetFfdCashRegister().DoFfd10Correction(task, cashier, viewManager);
		}

		public void DoFfd11Correction(Ffd11CorrectionTask task, IUser cashier, IViewManager viewManager)
		{
			GetFfdCashRegister().DoFfd11Correction(task, cashier, viewManager);
		}

		/// <summary>
		/// Lets a caller choose whether to use the FFD members without catching the exception they
		/// throw on an unsupported register.
		/// </summary>
		public bool IsFfdInterfaceSuppored() => cashRegister is IFfdCashRegister;

		/// <summary>
		/// This is the same test that SearchSettings and ConfigureSettings make before they call
		/// the register.
		/// </summary>
		public bool IsAutoSearchCashRegister() => cashRegister is IAutosearchCashRegister;
	}
}
