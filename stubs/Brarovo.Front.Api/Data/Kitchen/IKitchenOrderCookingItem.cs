// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.Data.Kitchen
{
	public interface IKitchenOrderCookingItem : IEntity
	{
		Guid BaseOrderItemId { get; }
		bool Deleted { get; }
		IRestaurantSection Kitchen { get; }
		KitchenOrderItemProcessingStatus ProcessingStatus { get; }
	}
}
