// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.Kitchen
{
	public interface IKitchenOrderZeroAmountModifierData
	{
		bool AmountIndependentOfParentAmount { get; }
		IProduct Product { get; }
	}
}
