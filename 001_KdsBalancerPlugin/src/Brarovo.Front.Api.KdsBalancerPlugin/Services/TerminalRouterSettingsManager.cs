/*
 * Keeps a snapshot of the configured terminals, a lookup by terminal code, and prebuilt order-item
 * predicates per code. UpdateSettings replaces all three together when it receives a new
 * configuration. The new dictionaries are built outside the lock, and only the three reference
 * assignments happen under the write lock, so readers inside the read lock see either the old set
 * or the new one, not a mix. Every public reader goes through Read, which runs a lambda under the
 * read lock. The constructor starts from empty collections before applying the configuration, so a
 * null configuration leaves the manager empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing.Predicates;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Хранит терминалы из конфигурации плагина и предикаты позиций заказа по коду терминала
/// для <see cref="TerminalRouter"/>, обновляет их при изменении конфигурации.
/// </summary>
internal sealed class TerminalRouterSettingsManager : IDisposable
{
    private readonly ReaderWriterLockSlim _settingsLock;

    private Terminal[] _terminals;
    private Dictionary<string, Terminal> _terminalsByCode;
    private Dictionary<string, OrderItemPredicate[]> _orderItemPredicatesByCode;

    public TerminalRouterSettingsManager(PluginConfiguration configuration)
    {
        _settingsLock = new ReaderWriterLockSlim();
        _terminals = Array.Empty<Terminal>();
        _terminalsByCode = new Dictionary<string, Terminal>();
        _orderItemPredicatesByCode = new Dictionary<string, OrderItemPredicate[]>();

        UpdateSettings(configuration);
    }

    public int TerminalsCount => Read(() => _terminals.Length);

    /// <summary>
    /// Returns the array reference itself. The lock covers only fetching it, and UpdateSettings
    /// replaces the array rather than changing it, so a caller keeps the snapshot it received.
    /// </summary>
    public IEnumerable<Terminal> Terminals => Read(() => _terminals);

    public void Dispose()
    {
        _settingsLock?.Dispose();
    }

    /// <summary>
    /// Возвращает код первого активного резервного терминала или <see langword="null"/>.
    /// </summary>
    public string GetBackupTerminalCode(string terminalCode)
    {
        return Read(() =>
        {
            // An unknown terminal code, or a terminal without backups, yields null. A null
            // terminalCode makes TryGetValue throw.
            if (!_terminalsByCode.TryGetValue(terminalCode, out var terminal) || terminal.BackupTerminalCodes == null)
            {
                return null;
            }

            // Backups are checked in listed order, and the first one that is configured and active
            // is returned. For example, backups [B, C] with B inactive return C.
            return terminal.BackupTerminalCodes.FirstOrDefault(
                code => _terminalsByCode.TryGetValue(code, out var backupTerminal) && backupTerminal.IsActive);
        });
    }

    public IEnumerable<OrderItemPredicate> GetOrderItemPredicates(string terminalCode)
    {
        return Read(() => _orderItemPredicatesByCode.TryGetValue(terminalCode, out var predicates)
            ? predicates
            : Array.Empty<OrderItemPredicate>());
    }

    public void UpdateSettings(PluginConfiguration configuration)
    {
        if (configuration == null)
        {
            return;
        }

        // Terminals must be non-null here, or ToArray throws. Copying to an array detaches the
        // snapshot from the source collection.
        var terminals = configuration.Terminals.ToArray();
        var terminalsByCode = new Dictionary<string, Terminal>();
        var orderItemPredicatesByCode = new Dictionary<string, OrderItemPredicate[]>();

        foreach (var terminal in terminals)
        {
            // A duplicate code overwrites the earlier entry, so the last terminal with that code
            // wins in both lookups, while _terminals still keeps every entry.
            terminalsByCode[terminal.Code] = terminal;
            orderItemPredicatesByCode[terminal.Code] = CreateOrderItemPredicates(terminal);
        }

        _settingsLock.EnterWriteLock();
        try
        {
            _terminals = terminals;
            _terminalsByCode = terminalsByCode;
            _orderItemPredicatesByCode = orderItemPredicatesByCode;
        }
        finally
        {
            _settingsLock.ExitWriteLock();
        }
    }

    private T Read<T>(Func<T> read)
    {
        _settingsLock.EnterReadLock();
        try
        {
            return read();
        }
        finally
        {
            _settingsLock.ExitReadLock();
        }
    }

    private static OrderItemPredicate[] CreateOrderItemPredicates(Terminal terminal)
    {
        var predicates = new List<OrderItemPredicate>();

        // A null predicate list counts as empty. Main predicates pass their production place code
        // straight through, while adjacent ones parse it from a string below.
        foreach (var predicate in terminal.MainItemsPredicates ?? new List<MainItemsPredicate>())
        {
            predicates.Add(CreateOrderItemPredicate(
                predicate.ProductionPlaceCode, predicate.PreparationStatusCode, predicate.BumpToStatusCode));
        }

        foreach (var predicate in terminal.AdjacentItemsPredicates ?? new List<AdjacentItemsPredicate>())
        {
            // Adjacent predicates whose code is not a valid Guid are dropped without any warning.
            if (Guid.TryParse(predicate.ProductionPlaceCode, out var productionPlaceCode))
            {
                predicates.Add(CreateOrderItemPredicate(
                    productionPlaceCode, predicate.PreparationStatusCode, predicate.BumpToStatusCode));
            }
        }

        return predicates.ToArray();
    }

    private static OrderItemPredicate CreateOrderItemPredicate(
        Guid productionPlaceCode, string preparationStatusCode, string bumpToStatusCode)
    {
        return new OrderItemPredicate(
            productionPlaceCode,
            KitchenStatusHelper.GetPreparationItemStatusCode(preparationStatusCode),
            KitchenStatusHelper.GetPreparationItemStatusCode(bumpToStatusCode));
    }
}
