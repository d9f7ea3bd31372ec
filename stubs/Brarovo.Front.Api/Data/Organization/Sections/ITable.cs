// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;

namespace Brarovo.Front.Api.Data.Organization.Sections
{
	public interface ITable
	{
		Guid Id { get; }
		IRestaurantSection RestaurantSection { get; }
	}
}
