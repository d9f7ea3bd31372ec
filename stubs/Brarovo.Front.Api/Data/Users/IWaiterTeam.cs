// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
namespace Brarovo.Front.Api.Data.Users
{
	public interface IWaiterTeam
	{
	}
}
