/*
 * Kitchen order states; their declared order gives the integer values, with Queued as zero.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

public enum KitchenOrderState
{
    Queued,
    ReadyForCooking,
    Cooking,
    Completed,
    Served
}
