// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api
{
	public interface INotificationService
	{
		IObservable<IRestaurant> RestaurantChanged { get; }
		IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged { get; }
		IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
	}
}
