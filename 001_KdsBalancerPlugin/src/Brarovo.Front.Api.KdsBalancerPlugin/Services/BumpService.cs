/*
 * Handles the external Bump operation. The raw JSON is parsed into a BumpRequest, and two checks
 * follow: the kitchen order must exist, and the terminal router must report something to bump on
 * that terminal. If both pass, an event context and bump context pair is queued for the pipeline.
 * A parse failure and each rejection are only logged, and the string result is empty on every
 * path, so the caller learns no outcome.
 */
using System;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Принимает запросы бампа от KDS-терминалов и ставит их в очередь обработки кухонного заказа.
/// </summary>
internal sealed class BumpService : IBumpService
{
    private readonly IPluginLogger _logger;
    private readonly IPluginContextService _pluginContextService;
    private readonly IEventQueueManager<(EventContext, BumpContext)> _eventQueueManager;
    private readonly ITerminalRouter _terminalRouter;

    public BumpService(
        IPluginLogger logger,
        IPluginContextService pluginContextService,
        IEventQueueManager<(EventContext, BumpContext)> eventQueueManager,
        ITerminalRouter terminalRouter)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
        CheckThat.IsNotNull(eventQueueManager, nameof(eventQueueManager));
        CheckThat.IsNotNull(terminalRouter, nameof(terminalRouter));

        _logger = logger;
        _pluginContextService = pluginContextService;
        _eventQueueManager = eventQueueManager;
        _terminalRouter = terminalRouter;
    }

    public string ProcessRequest((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context)
    {
        _logger.Information($"Bump request received: plugin [{context.pluginId}], " +
                            $"plugin module id [{context.pluginModuleId}], " +
                            $"terminal id [{context.clientGuid}].");

        BumpRequest request;
        try
        {
            // Any deserializer exception is caught, and the raw request text is logged with it.
            request = JsonConvert.DeserializeObject<BumpRequest>(context.requestData);
        }
        catch
        {
            _logger.Error($"Cannot parse provided request into [{typeof(BumpRequest)}]: {context.requestData}");
            return string.Empty;
        }

        // A null result, e.g. from the JSON literal null, is skipped without logging.
        if (request != null)
        {
            ProcessRequest(request);
        }

        return string.Empty;
    }

    /// <summary>
    /// Checks run in order: kitchen order lookup first, then bumpability on the terminal with the
    /// NeedToClear flag. Only when both pass is a pair enqueued.
    /// </summary>
    public void ProcessRequest(BumpRequest request)
    {
        var kitchenOrder = _pluginContextService.TryGetKitchenOrderById(request.OrderId);
        if (kitchenOrder == null)
        {
            _logger.Warning($"Kitchen order [{request.OrderId}] was not found. Skip bump request of terminal [{request.TerminalCode}].");
            return;
        }

        if (!_terminalRouter.CouldBeBumped(request.OrderId, request.TerminalCode, request.NeedToClear))
        {
            _logger.Information($"Kitchen order [{request.OrderId}] has nothing to bump on terminal [{request.TerminalCode}].");
            return;
        }

        _logger.Information($"Enqueue bump request of terminal [{request.TerminalCode}] for kitchen order [{request.OrderId}].");
        // The pair carries a new correlation Guid per request, the kitchen order found above, and
        // the order id, clear flag and terminal code from the request.
        _eventQueueManager.Enqueue((
            new EventContext(Guid.NewGuid(), kitchenOrder),
            new BumpContext(request.OrderId, request.NeedToClear, request.TerminalCode)));
    }
}
