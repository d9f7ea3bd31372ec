namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IHasCache
{
    /// <summary>
    /// Очищает кэш сервиса.
    /// </summary>
    void ClearCache();
}
