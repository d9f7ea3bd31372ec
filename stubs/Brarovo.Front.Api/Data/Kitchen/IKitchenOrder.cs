// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api.Data.Kitchen
{
	public interface IKitchenOrder : IVersionedEntity
	{
		Guid BaseOrderId { get; }
		int Number { get; }
		string OriginName { get; }
		IOrderType OrderType { get; }
		KitchenOrderProcessingStatus ProcessingStatus { get; }
		IReadOnlyList<IKitchenOrderCookingItem> Items { get; }
		IReadOnlyDictionary<string, ExternalDataItem> ExternalData { get; }
	}
}
