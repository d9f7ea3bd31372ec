/*
 * Decides whether and how an order appears on one kitchen terminal. GetTerminalRouting runs a
 * chain of early exits that return null: no orders predicate, no resolvable terminal code, a
 * deleted order on a terminal that hides cancelled orders, an INVISIBLE payment view mode, a
 * failing order predicate, or no routed items when empty orders are hidden. Only an order that
 * passes every check gets a TerminalRoutingInfo, assembled from the class's helpers.
 */
using System;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing.Predicates;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

internal sealed partial class TerminalRouter
{
    /// <summary>
    /// Compared case-sensitively against the payment view modes collected below.
    /// </summary>
    private const string InvisibleViewMode = "INVISIBLE";

    /// <summary>
    /// Строит маршрутизацию заказа на терминал.
    /// </summary>
    /// <returns>
    /// <see langword="null"/> - если заказ не показывается на терминале.
    /// </returns>
    private TerminalRoutingInfo GetTerminalRouting(
        Terminal terminal,
        OrderContext orderContext,
        QueueContext queueContext,
        string logPrefix)
    {
        if (terminal.OrdersPredicate == null)
        {
            return null;
        }

        // A null code means the order cannot go to this terminal. The isOffline flag is passed
        // into the result unchanged.
        var (terminalCode, isOffline) = GetTerminalCode(terminal, orderContext.OrderId);

        if (terminalCode == null)
        {
            return null;
        }

        if (orderContext.OrderStatus == OrderStatus.Deleted && !terminal.ShowCancelledOrders)
        {
            return null;
        }

        // Keeps the view modes of payment settings whose payment type the order uses. For example,
        // an order paid by types X and Y, against settings X→"A" and Z→"B", gives ["A"]. The first
        // collected mode becomes the result's view mode.
        var paymentViewModes = terminal.DisplayOrdersByPayment.IsNullOrEmpty()
            ? Array.Empty<string>()
            : terminal.DisplayOrdersByPayment
                      .Where(p => orderContext.PaymentTypeIds.Contains(p.PaymentTypeId))
                      .Select(p => p.ViewMode)
                      .ToArray();

        // One INVISIBLE match hides the order, whatever modes its other payment types map to.
        if (paymentViewModes.Contains(InvisibleViewMode))
        {
            return null;
        }

        var predicate = OrderPredicate.CreateFrom(terminal.OrdersPredicate);
        var queueCodes = queueContext.QueuesByQueueTypes.Select(q => q.QueueData.Queue.Code).ToArray();

        if (!ShouldBeShownOnTerminal(predicate, orderContext, queueCodes))
        {
            return null;
        }

        // Computed once and used twice: for item routing, and to decide whether the predicate's
        // NextStatus goes into the result.
        var allowNextStatusTransition = AllowNextStatusTransition(terminal, orderContext);
        var itemsRouting = GetItemsRouting(terminal, orderContext, allowNextStatusTransition, logPrefix);

        if (itemsRouting.Count == 0 && !terminal.ShowEmptyOrders)
        {
            return null;
        }

        return new TerminalRoutingInfo(
            terminalCode,
            allowNextStatusTransition ? predicate.NextStatus : null,
            paymentViewModes.FirstOrDefault(),
            itemsRouting,
            isOffline);
    }
}
