/*
 * Supplies an instance name, as a string, for metrics.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface IInstanceNameProvider
{
    string GetInstanceName();
}
