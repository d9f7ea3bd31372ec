using System;
using System.Data;
using System.Globalization;
using Dapper;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.TypeHandlers;

/// <summary>
/// Хранит <see cref="DateTime"/> в SQLite как TEXT в формате "o" (без потери точности).
/// </summary>
public sealed class DateTimeTypeHandler : SqlMapper.TypeHandler<DateTime>
{
    public const string Format = "o";

    public override DateTime Parse(object value) =>
        DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

    public override void SetValue(IDbDataParameter parameter, DateTime value)
    {
        parameter.DbType = DbType.String;
        parameter.Value = value.ToString(Format, CultureInfo.InvariantCulture);
    }
}
