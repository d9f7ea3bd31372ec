/*
 * Immutable local hour and minute at which CacheClearingService runs its daily clearing.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;

public sealed class CacheClearingSettings
{
    public int Hour { get; }

    public int Minute { get; }

    public CacheClearingSettings(int hour, int minute)
    {
        Hour = hour;
        Minute = minute;
    }
}
