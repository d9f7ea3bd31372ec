using System.Collections.Specialized;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Properties;

/// <summary>
/// Локальные настройки плагина со значениями по умолчанию.
/// </summary>
public sealed class Settings
{
    public static Settings Default { get; } = new();

    public string PluginName { get; set; } = "Brarovo.Front.Api.KdsBalancerPlugin";

    /// <summary>
    /// Режим балансировки: имя члена <see cref="Models.Enums.BalancingMode"/>.
    /// </summary>
    public string BalancingMode { get; set; } = "MinByOrderAmount";

    /// <summary>
    /// Параметры балансировки, строки вида "очередь|КОД1,КОД2".
    /// </summary>
    public StringCollection BalancingParameters { get; set; } = new();

    public string SpecialGrillTemplate { get; set; } = "SpecGrillTemplate.cshtml";

    public string PickListTemplate { get; set; } = "PickListTemplate.cshtml";

    public int ClearTimeoutSec { get; set; } = 1800;

    public bool UseReceiptTemplate { get; set; }

    public bool CompilePrintTemplates { get; set; } = true;

    public int ConfigurationUpdatePeriodSec { get; set; } = 60;

    public bool IsEnabled { get; set; } = true;

    /// <summary>
    /// Уровень журналирования: имя члена <see cref="Microsoft.Extensions.Logging.LogLevel"/>.
    /// </summary>
    public string LogLevel { get; set; } = "Information";

    /// <summary>
    /// Глубина хранения истории в часах.
    /// </summary>
    public int HistoryClearingDepth { get; set; } = 24;

    public int CacheClearingHour { get; set; } = 4;

    public int CacheClearingMinute { get; set; }
}
