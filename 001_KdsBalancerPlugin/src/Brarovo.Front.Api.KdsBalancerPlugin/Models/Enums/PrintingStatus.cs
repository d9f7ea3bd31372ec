/*
 * Printing status values: DoNotPrint and two named print kinds.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

public enum PrintingStatus
{
    DoNotPrint,
    SpecialGril,
    PickList
}
