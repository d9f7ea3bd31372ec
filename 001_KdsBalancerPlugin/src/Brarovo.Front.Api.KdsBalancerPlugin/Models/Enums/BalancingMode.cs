/*
 * Two balancing modes: Plugin uses ByDishBalancer for BY_TERMINAL and ByOrderBalancer for
 * MinByOrderAmount.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

public enum BalancingMode
{
    MinByOrderAmount,
    BY_TERMINAL
}
