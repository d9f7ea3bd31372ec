/*
 * Application-scoped plugin settings, read from the plugin config file, with the attribute
 * defaults used when a value is absent. Every property is read-only, and Default is the single
 * shared instance.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Properties;

/// <summary>
/// Локальные настройки плагина: читаются из его файла конфигурации (.dll.config), по умолчанию - значения атрибутов.
/// </summary>
public sealed class Settings : ApplicationSettingsBase
{
    /// <summary>
    /// Synchronized returns SettingsBase, so the result is cast back to Settings.
    /// </summary>
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [ApplicationScopedSetting]
    [DefaultSettingValue("Brarovo.Front.Api.KdsBalancerPlugin")]
    public string PluginName => (string)this["PluginName"];

    /// <summary>
    /// Режим балансировки: имя члена <see cref="Models.Enums.BalancingMode"/>.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("MinByOrderAmount")]
    public string BalancingMode => (string)this["BalancingMode"];

    /// <summary>
    /// Параметры балансировки, строки вида "очередь|КОД1,КОД2".
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
    public StringCollection BalancingParameters => (StringCollection)this["BalancingParameters"];

    /// <summary>
    /// Template file names; PluginSettings carries them as SpecialGrillTemplatePath and
    /// PickListTemplatePath.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("SpecGrillTemplate.cshtml")]
    public string SpecialGrillTemplate => (string)this["SpecialGrillTemplate"];

    [ApplicationScopedSetting]
    [DefaultSettingValue("PickListTemplate.cshtml")]
    public string PickListTemplate => (string)this["PickListTemplate"];

    /// <summary>
    /// The default 1800 seconds is 30 minutes.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("1800")]
    public int ClearTimeoutSec => (int)this["ClearTimeoutSec"];

    [ApplicationScopedSetting]
    [DefaultSettingValue("False")]
    public bool UseReceiptTemplate => (bool)this["UseReceiptTemplate"];

    [ApplicationScopedSetting]
    [DefaultSettingValue("True")]
    public bool CompilePrintTemplates => (bool)this["CompilePrintTemplates"];

    /// <summary>
    /// Plugin turns this into a TimeSpan in seconds, so the default 60 gives a fetch every minute.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("60")]
    public int ConfigurationUpdatePeriodSec => (int)this["ConfigurationUpdatePeriodSec"];

    /// <summary>
    /// False makes the Plugin constructor log a warning and start nothing.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("True")]
    public bool IsEnabled => (bool)this["IsEnabled"];

    /// <summary>
    /// Уровень журналирования: имя члена <see cref="Microsoft.Extensions.Logging.LogLevel"/>.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("Information")]
    public string LogLevel => (string)this["LogLevel"];

    /// <summary>
    /// Глубина хранения истории в часах.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("24")]
    public int HistoryClearingDepth => (int)this["HistoryClearingDepth"];

    /// <summary>
    /// With CacheClearingMinute at its default 0, the daily clearing runs at 04:00 local time.
    /// </summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("4")]
    public int CacheClearingHour => (int)this["CacheClearingHour"];

    [ApplicationScopedSetting]
    [DefaultSettingValue("0")]
    public int CacheClearingMinute => (int)this["CacheClearingMinute"];
}
