using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IBumpService
{
    void ProcessRequest(BumpRequest request);

    /// <summary>
    /// Обработчик внешней операции: запрос бампа от KDS-терминала в виде JSON.
    /// </summary>
    string ProcessRequest((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context);
}
