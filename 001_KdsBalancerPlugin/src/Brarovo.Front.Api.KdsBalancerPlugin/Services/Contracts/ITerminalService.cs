/*
 * Terminal status, status change and order history operations, each in two overloads. One takes
 * the context tuple of request data, plugin id, plugin module id and client guid and returns a
 * string. The other maps a typed request to a typed response.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Requests;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface ITerminalService
{
    string GetTerminalStatus((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context);

    TerminalStatusResponse GetTerminalStatus(TerminalStatusRequest request);

    string ChangeTerminalStatus((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context);

    SetTerminalStatusResponse ChangeTerminalStatus(SetTerminalStatusRequest request);

    string GetTerminalOrdersHistory((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context);

    GetTerminalOrdersHistoryResponse GetTerminalOrdersHistory(GetTerminalOrdersHistoryRequest request);
}
