/*
 * Dapper type handler that writes a Guid as a string parameter and parses it back from stored
 * text.
 */
using System;
using System.Data;
using Dapper;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.TypeHandlers;

/// <summary>
/// Хранит <see cref="Guid"/> в SQLite как TEXT.
/// </summary>
public sealed class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
{
    public override Guid Parse(object value) => Guid.Parse((string)value);

    public override void SetValue(IDbDataParameter parameter, Guid value)
    {
        parameter.DbType = DbType.String;
        parameter.Value = value.ToString();
    }
}
