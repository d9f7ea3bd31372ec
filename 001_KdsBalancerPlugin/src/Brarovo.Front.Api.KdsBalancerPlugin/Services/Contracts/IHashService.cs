/*
 * Contract for computing a string hash of one kitchen order product item.
 */
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IHashService
{
    string GetItemHash(IKitchenOrderProductItem productItem);
}
