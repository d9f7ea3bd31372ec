namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.Models;

/// <summary>
/// Строка результата PRAGMA table_info.
/// </summary>
public sealed class TableColumnInfo
{
    /// <summary>
    /// Only the name column of each table_info row is mapped.
    /// </summary>
    public string Name { get; set; }
}
