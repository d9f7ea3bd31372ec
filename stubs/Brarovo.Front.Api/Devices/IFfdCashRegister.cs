// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.Devices
{
	public interface IFfdCashRegister
	{
		CheckFfd12MarkingResult CheckFfd12Marking(CheckFfd12MarkingTask task, IUser cashier);
		FiscalTagsResult GetDocumentFiscalTags(GetFiscalTagsTask task, IUser cashier);
		void DoFfd10Correction(Ffd10CorrectionTask task, IUser cashier, IViewManager viewManager);
		void DoFfd11Correction(Ffd11CorrectionTask task, IUser cashier, IViewManager viewManager);
	}
}
