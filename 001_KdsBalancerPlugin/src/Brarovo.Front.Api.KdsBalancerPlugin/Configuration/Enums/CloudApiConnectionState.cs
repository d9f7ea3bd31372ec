/*
 * Connection state of the cloud API as reported by status notifications; Unknown is the default.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Enums;

public enum CloudApiConnectionState
{
    Unknown,
    Alive,
    Dead
}
