// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.Data.Kitchen
{
	public interface IKitchenOrderModifierItem : IEntity
	{
		decimal Amount { get; }
		bool AmountIndependentOfParentAmount { get; }
		bool Deleted { get; }
		bool IsSeparate { get; }
		IRestaurantSection Kitchen { get; }
		KitchenOrderItemProcessingStatus ProcessingStatus { get; }
		IProduct Product { get; }
	}
}
