// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.Kitchen
{
	public interface IKitchenOrderProductItem : IKitchenOrderCookingItem
	{
		decimal Amount { get; }
		IProduct Product { get; }
		IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; }
	}
}
