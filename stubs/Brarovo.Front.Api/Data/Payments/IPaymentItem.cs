// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.Data.Payments
{
	public interface IPaymentItem
	{
		Guid Id { get; }
		PaymentStatus Status { get; }
		decimal Sum { get; }
		IPaymentType Type { get; }
	}
}
