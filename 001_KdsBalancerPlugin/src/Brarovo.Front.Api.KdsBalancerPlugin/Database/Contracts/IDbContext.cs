using System.Data;
using System.Threading.Tasks;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;

public interface IDbContext
{
    IDbConnection CreateConnection();

    Task ClearOldData();
}
