using System.Data;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;

public interface IDbContext
{
    IDbConnection CreateConnection();
}
