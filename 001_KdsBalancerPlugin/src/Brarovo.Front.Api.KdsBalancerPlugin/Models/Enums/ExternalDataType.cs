/*
 * Two kinds of external data, named Data and State.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

public enum ExternalDataType
{
    Data,
    State
}
