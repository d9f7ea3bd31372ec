/*
 * Two-valued access level: Denied is the first member, so it has value zero, and Allowed follows
 * it.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

public enum KVSAccessLevel
{
    Denied,
    Allowed
}
