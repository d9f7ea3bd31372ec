// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Api.Data.Orders
{
	public interface IOrder : IVersionedEntity
	{
		int Number { get; }
		OrderStatus Status { get; }
		decimal ResultSum { get; }
		decimal ProcessedPaymentsSum { get; }
		IOrderType OrderType { get; }
		IReadOnlyList<IPaymentItem> Payments { get; }
	}
}
