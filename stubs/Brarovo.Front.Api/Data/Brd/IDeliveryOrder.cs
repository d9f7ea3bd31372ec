// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.Data.Brd
{
	public interface IDeliveryOrder : IOrder
	{
	}
}
