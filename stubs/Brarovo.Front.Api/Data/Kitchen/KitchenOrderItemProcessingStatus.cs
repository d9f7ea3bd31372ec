// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
namespace Brarovo.Front.Api.Data.Kitchen
{
	public enum KitchenOrderItemProcessingStatus
	{
		Idle,
		Queued,
		Cooking1,
		Cooking2,
		Cooking3,
		Cooking4,
		Complete,
		Served,
		Processing1,
		Processing3,
		Processed,
		NotCooked,
		Cooking,
		Ready,
		Shown,
		Finished,
		FinishedNotCooked,
		OnCreation
	}
}
