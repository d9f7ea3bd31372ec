/*
 * Answers plugin calls about KDS terminals: status lookup, status change and recent order history.
 * Each string entry point logs the caller, parses the JSON request, calls its typed overload and
 * returns the serialized response, or an empty string when parsing fails. Terminal and queue
 * lookups use an inner snapshot that is rebuilt whenever the configuration manager raises
 * ConfigurationChanged. A status change is serialized per terminal code and cascades through
 * linked queues and single-queue terminals. The new state is written into the configuration, each
 * affected terminal is reported through the web client, and the configuration manager is then
 * updated.
 */
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Requests;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services
{
    internal sealed class TerminalService : ITerminalService, IDisposable
    {
        private readonly IPluginLogger _logger;
        private readonly IConfigurationManager _configurationManager;
        private readonly IBraratroWebClient _braratroWebClient;
        private readonly IHistoryManager _historyManager;
        private readonly TerminalServiceConfiguration _config;

        /// <summary>
        /// Holds one SemaphoreSlim(1,1) per terminal code, created on the first status change for
        /// that code and kept until Dispose. At most one status change per code runs at a time,
        /// while different codes proceed in parallel.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _terminalUpdateQueue;

        public TerminalService(
            IPluginLogger logger,
            IConfigurationManager configurationManager,
            IBraratroWebClient braratroWebClient,
            IHistoryManager historyManager)
        {
            CheckThat.IsNotNull(logger, nameof(logger));
            CheckThat.IsNotNull(configurationManager, nameof(configurationManager));
            CheckThat.IsNotNull(braratroWebClient, nameof(braratroWebClient));
            CheckThat.IsNotNull(historyManager, nameof(historyManager));

            _logger = logger;
            _configurationManager = configurationManager;
            _braratroWebClient = braratroWebClient;
            _historyManager = historyManager;

            _terminalUpdateQueue = new ConcurrentDictionary<string, SemaphoreSlim>();

            // The snapshot is filled once from the current configuration and then rebuilt by the
            // event handler on each change.
            _config = new TerminalServiceConfiguration();
            _config.UpdateConfig(_configurationManager.GetConfiguration());

            _configurationManager.ConfigurationChanged += _config.OnConfigurationChanged;
        }

        public void Dispose()
        {
            // Unsubscribes before the snapshot's lock is disposed, so no later event reaches a
            // disposed lock.
            _configurationManager.ConfigurationChanged -= _config.OnConfigurationChanged;

            _config?.Dispose();

            foreach (var pair in _terminalUpdateQueue)
            {
                pair.Value.Dispose();
            }
            _terminalUpdateQueue.Clear();
        }

        public string GetTerminalStatus((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context)
        {
            _logger.Information($"Get terminal status request recieved: plugin [{context.pluginId}], " +
                                $"plugin module id [{context.pluginModuleId}], " +
                                $"terminal id [{context.clientGuid}].");

            // A null result covers both malformed JSON and input that deserializes to null. In
            // both cases no response is produced.
            var request = ParseRequest<TerminalStatusRequest>(context.requestData);
            if (request == null)
            {
                return string.Empty;
            }
            _logger.Information($"Requested terminal code [{request.Code}]");

            var response = GetTerminalStatus(request);
            if (!response.Error)
            {
                _logger.Information($"Is terminal active: {response.IsActive}");
            }

            return SerializeResponse(response);
        }

        public TerminalStatusResponse GetTerminalStatus(TerminalStatusRequest request)
        {
            // request.Code must not be null, because the dictionary lookup throws on a null key.
            var terminal = _config.GetTerminal(request.Code);
            if (terminal == null)
            {
                var notFoundResponse = new TerminalStatusResponse();
                SetTerminalNotFoundResponse(notFoundResponse, request.Code);

                return notFoundResponse;
            }

            return new TerminalStatusResponse
            {
                Error = false,
                Message = null,
                Id = terminal.Id,
                Code = terminal.Code,
                Name = terminal.Name,
                IsActive = terminal.IsActive,

                ShowOrderSource = terminal.ShowOrderSource,
                OrderSourceToShow = terminal.OrderSourceToShow,
                ShowOrderType = terminal.ShowOrderType,
                ShowOrderSection = terminal.ShowOrderSection,
                ShowOrderItemPackingType = terminal.ShowOrderItemPackingType,
                ShowQueueCode = terminal.ShowQueueCode,
                ShowNonRevenuePayments = terminal.ShowNonRevenuePayments,
                ShowCancelledOrders = terminal.ShowCancelledOrders,
                TerminalMode = terminal.TerminalMode,
                BumpAllMultiOrders = terminal.BumpAllMultiOrders,
                ShowTagForDishesInTheCombo = terminal.ShowTagForDishesInTheCombo
            };
        }

        public string ChangeTerminalStatus((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context)
        {
            _logger.Information($"Change terminal status request recieved: plugin [{context.pluginId}], " +
                                $"plugin module id [{context.pluginModuleId}], " +
                                $"terminal id [{context.clientGuid}].");

            var request = ParseRequest<SetTerminalStatusRequest>(context.requestData);
            if (request == null)
            {
                return string.Empty;
            }
            _logger.Information($"Requested terminal code [{request.TerminalCode}]");

            var response = ChangeTerminalStatus(request);
            if (!response.Error)
            {
                _logger.Information($"Is terminal active: {response.IsActive}");
            }

            return SerializeResponse(response);
        }

        public SetTerminalStatusResponse ChangeTerminalStatus(SetTerminalStatusRequest request)
        {
            // This GetOrAdd overload builds a new SemaphoreSlim on every call. Only the semaphore
            // first stored for the code is used.
            var semaphore = _terminalUpdateQueue.GetOrAdd(request.TerminalCode, new SemaphoreSlim(1, 1));

            // Waits up to 5 seconds for another change to the same code to finish. On timeout it
            // returns an error response without touching the configuration. Release happens only
            // on the path where the wait succeeded.
            if (!semaphore.Wait(TimeSpan.FromSeconds(5)))
            {
                return new SetTerminalStatusResponse
                {
                    Error = true,
                    Message = "Другой запрос на смену статуса указанного терминала уже находится в процессе обработки."
                };
            }

            try
            {
                return ChangeTerminalStatusInternal(request);
            }
            finally
            {
                semaphore.Release();
            }
        }

        public string GetTerminalOrdersHistory((string requestData, string pluginId, int pluginModuleId, Guid clientGuid) context)
        {
            _logger.Information($"Terminal's last orders request recieved: plugin [{context.pluginId}], " +
                                $"plugin module id [{context.pluginModuleId}], " +
                                $"terminal id [{context.clientGuid}].");

            var request = ParseRequest<GetTerminalOrdersHistoryRequest>(context.requestData);
            if (request == null)
            {
                return string.Empty;
            }
            _logger.Information($"Requested terminal code [{request.TerminalCode}]");

            var response = GetTerminalOrdersHistory(request);
            if (!response.Error)
            {
                _logger.Information($"Return history of [{response.OrdersHistory?.Count ?? 0}] last orders.");
            }

            return SerializeResponse(response);
        }

        public GetTerminalOrdersHistoryResponse GetTerminalOrdersHistory(GetTerminalOrdersHistoryRequest request)
        {
            var terminal = _config.GetTerminal(request.TerminalCode);
            if (terminal == null)
            {
                var notFoundResponse = new GetTerminalOrdersHistoryResponse();
                SetTerminalNotFoundResponse(notFoundResponse, request.TerminalCode);

                return notFoundResponse;
            }

            // Count is passed through unchanged, and its limits are applied by the history
            // manager. The not-found check runs first, so unknown codes never reach it.
            var history = _historyManager.GetTerminalHistory(request.TerminalCode, request.Count);

            return new GetTerminalOrdersHistoryResponse
            {
                Error = false,
                Message = null,
                OrdersHistory = history
            };
        }

        /// <summary>
        /// Looks up the terminal and returns early when it is missing or already in the requested
        /// state. Otherwise it collects every terminal and queue reached by the cascade and writes
        /// the new state into the configuration. It notifies the web client per terminal and
        /// finally saves the configuration.
        /// </summary>
        private SetTerminalStatusResponse ChangeTerminalStatusInternal(SetTerminalStatusRequest request)
        {
            var terminal = _config.GetTerminal(request.TerminalCode);
            if (terminal == null)
            {
                var notFoundResponse = new SetTerminalStatusResponse();
                SetTerminalNotFoundResponse(notFoundResponse, request.TerminalCode);

                return notFoundResponse;
            }

            var response = new SetTerminalStatusResponse
            {
                TerminalId = terminal.Id,
                TerminalCode = terminal.Code,
                TerminalName = terminal.Name,
                IsActive = terminal.IsActive,
                Error = false,
                Message = null
            };

            // Nothing is changed here, but the response still has Error false and carries an
            // informational message.
            if (terminal.IsActive == request.IsActive)
            {
                response.Message = "Терминал уже находится в запрашиваемом состоянии.";
                return response;
            }

            // The sets record the codes visited by the cascade, so each terminal and queue is
            // handled once. The snapshot sizes serve only as capacity hints.
            var affectedTerminals = new HashSet<string>(_config.TerminalsCount);
            var affectedQueues = new HashSet<int>(_config.QueuesCount);

            // The cascade only collects codes. The new state is written below to the configuration
            // object fetched from the manager, not to the snapshot's Terminal and Queue objects.
            SwitchTerminalStatus(terminal, request.IsActive, affectedTerminals, affectedQueues);

            response.IsActive = request.IsActive;
            _logger.Information($"Terminals which changed their status: [{string.Join(", ", affectedTerminals)}].");

            var configuration = _configurationManager.GetConfiguration();
            foreach (var terminalCode in affectedTerminals)
            {
                // A code missing from this configuration still gets a web call below. Only its
                // IsActive write is skipped.
                var terminalConfig = configuration.Terminals.FirstOrDefault(t => t.Code == terminalCode);
                if (terminalConfig != null)
                {
                    terminalConfig.IsActive = request.IsActive;
                }

                // A failed web call is logged and the loop continues, so the remaining terminals
                // and the configuration update still run.
                try
                {
                    var webRequest = new SetTerminalStatusWebRequest
                    {
                        TerminalCode = terminalCode,
                        Status = request.IsActive
                    };

                    _braratroWebClient.SetTerminalStatus(webRequest, null);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"Cannot change terminal [{terminalCode}] status in iikoweb.");
                }
            }

            foreach (var queueCode in affectedQueues)
            {
                var queueConfig = configuration.QueueGroups.SelectMany(g => g.Queues).FirstOrDefault(q => q.Code == queueCode);
                if (queueConfig != null)
                {
                    queueConfig.IsActive = request.IsActive;
                }
            }

            if (affectedTerminals.Count != 0)
            {
                // Saving the configuration is expected to raise ConfigurationChanged, which
                // rebuilds the snapshot with the new statuses.
                _configurationManager.Update(configuration);
            }

            return response;
        }

        /// <summary>
        /// Adds the terminal's code and, when ChangeQueueStatus is set, follows each of its queues
        /// through SwitchQueueStatus. For example, suppose terminal A shows queues {1,2}: queue 1
        /// relates to A and B, where B shows only queue 1, and queue 2 relates to A and C, where C
        /// shows {2,3}. Then A, B, queue 1 and queue 2 change, and C is skipped because it shows
        /// two queues.
        /// </summary>
        private void SwitchTerminalStatus(Terminal terminal, bool isActive, HashSet<string> affectedTerminals, HashSet<int> affectedQueues)
        {
            // A terminal already in the target state is not recorded, and its queues are not
            // followed.
            if (terminal.IsActive == isActive)
            {
                return;
            }

            // The visited check stops cycles such as terminal, then queue, then the same terminal
            // again.
            if (affectedTerminals.Contains(terminal.Code))
            {
                return;
            }

            affectedTerminals.Add(terminal.Code);
            if (!terminal.ChangeQueueStatus || terminal.OrdersPredicate == null)
            {
                return;
            }

            // Queue codes with no entry in the snapshot are skipped.
            foreach (var queueCode in terminal.OrdersPredicate.ShowQueueCodes)
            {
                Queue queue = _config.GetQueue(queueCode);

                if (queue != null)
                {
                    SwitchQueueStatus(queue, isActive, affectedTerminals, affectedQueues);
                }
            }
        }

        private void SwitchQueueStatus(Queue queue, bool isActive, HashSet<string> affectedTerminals, HashSet<int> affectedQueues)
        {
            // A queue already in the target state ends the cascade along this path.
            if (queue.IsActive == isActive)
            {
                return;
            }

            if (affectedQueues.Contains(queue.Code))
            {
                return;
            }

            affectedQueues.Add(queue.Code);

            // The related codes come from the snapshot, so they include every terminal whose
            // ShowQueueCodes contains this queue. The filter below then keeps only those that show
            // this one queue alone.
            var relatedTerminalCodes = _config.GetQueueRelatedTerminalCodes(queue.Code);
            if (relatedTerminalCodes == null)
            {
                return;
            }

            foreach (var terminalCode in relatedTerminalCodes)
            {
                var terminal = _config.GetTerminal(terminalCode);
                if (terminal != null && TerminalWorksWithSingleQueue(terminal))
                {
                    SwitchTerminalStatus(terminal, isActive, affectedTerminals, affectedQueues);
                }
            }
        }

        private bool TerminalWorksWithSingleQueue(Terminal terminal)
        {
            // A null OrdersPredicate makes the left side null, which compares unequal to 1 and
            // yields false.
            return terminal.OrdersPredicate?.ShowQueueCodes.Count == 1;
        }
        
        /// <summary>
        /// Catches any exception, logs the raw request text and returns null, which the entry
        /// points turn into an empty string.
        /// </summary>
        private TRequest ParseRequest<TRequest>(string request) where TRequest : class
        {
            try
            {
                return JsonConvert.DeserializeObject<TRequest>(request);
            }
            catch
            {
                _logger.Error($"Cannot parse provided request into [{typeof(TRequest)}]: {request}");
                return null;
            }
        }
        
        /// <summary>
        /// On failure the caller gets an empty string, the same result as a parse failure.
        /// </summary>
        private string SerializeResponse<TResponse>(TResponse response) where TResponse : class
        {
            try
            {
                return JsonConvert.SerializeObject(response);
            }
            catch
            {
                _logger.Error($"Cannot serialize provided response into [{typeof(TResponse)}]: {response}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets only Error and Message. All other fields of the response keep their defaults.
        /// </summary>
        private static void SetTerminalNotFoundResponse<TResponse>(TResponse response, string terminalCode)
            where TResponse : Response
        {
            response.Error = true;
            response.Message = $"Не найден терминал с кодом {terminalCode}.";
        }

        /// <summary>
        /// Keeps read-only lookup maps built from a PluginConfiguration. Readers take the read lock
        /// only for the lookup itself, and a rebuild replaces whole maps under the write lock
        /// instead of editing them. A reference obtained before a rebuild therefore keeps pointing
        /// at the old, unchanged data.
        /// </summary>
        private sealed class TerminalServiceConfiguration : IDisposable
        {
            private readonly ReaderWriterLockSlim _configLock;

            private Dictionary<string, Terminal> _terminals;
            private Dictionary<int, Queue> _queues;
            /// <summary>
            /// Maps each queue code to the codes of all terminals whose ShowQueueCodes contain it.
            /// </summary>
            private Dictionary<int, HashSet<string>> _queueRelatedTerminalCodes;

            /// <summary>
            /// Both counts are set together with the maps and are used only as HashSet capacity
            /// hints.
            /// </summary>
            public int TerminalsCount { get; private set; }

            public int QueuesCount { get; private set; }

            public TerminalServiceConfiguration()
            {
                _configLock = new ReaderWriterLockSlim();
                _terminals = new Dictionary<string, Terminal>();
                _queues = new Dictionary<int, Queue>();
                _queueRelatedTerminalCodes = new Dictionary<int, HashSet<string>>();
            }

            public void Dispose()
            {
                _configLock?.Dispose();
            }
        
            public Terminal GetTerminal(string terminalCode)
            {
                _configLock.EnterReadLock();
                try
                {
                    _terminals.TryGetValue(terminalCode, out Terminal terminal);

                    return terminal;
                }
                finally
                {
                    _configLock.ExitReadLock();
                }
            }
        
            public Queue GetQueue(int queueCode)
            {
                _configLock.EnterReadLock();
                try
                {
                    _queues.TryGetValue(queueCode, out Queue queue);

                    return queue;
                }
                finally
                {
                    _configLock.ExitReadLock();
                }
            }
            
            public HashSet<string> GetQueueRelatedTerminalCodes(int queueCode)
            {
                _configLock.EnterReadLock();
                try
                {
                    if (!_queueRelatedTerminalCodes.TryGetValue(queueCode, out HashSet<string> terminalCodes))
                    {
                        // This branch returns null for a code absent from the snapshot, not an
                        // empty set.
                        return null;
                    }
                     
                    return terminalCodes;
                }
                finally
                {
                    _configLock.ExitReadLock();
                }
            }

            public void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
            {
                UpdateConfig(e.Configuration);
            }

            /// <summary>
            /// A null configuration is ignored, and the previous snapshot stays in use.
            /// </summary>
            public void UpdateConfig(PluginConfiguration configuration)
            {
                if (configuration == null)
                {
                    return;
                }

                UpdateConfigInternal(configuration);
            }
        
            private void UpdateConfigInternal(PluginConfiguration configuration)
            {
                // ToDictionary throws on a duplicate or null terminal code. The exception
                // propagates before the lock is taken, so the old snapshot remains.
                var terminals = configuration.Terminals.ToDictionary(t => t.Code, t => t);

                var queues = new Dictionary<int, Queue>();
                var queueRelatedTerminalCodes = new Dictionary<int, HashSet<string>>();

                foreach (var queueGroup in configuration.QueueGroups)
                {
                    foreach (var queue in queueGroup.Queues)
                    {
                        // A queue code that appears in several groups keeps the entry from the
                        // last one, and its related set is rebuilt from scratch.
                        queues[queue.Code] = queue;
                        queueRelatedTerminalCodes[queue.Code] = new HashSet<string>();

                        foreach (var terminal in configuration.Terminals)
                        {
                            // Terminals with no predicate, or with an empty or null ShowQueueCodes
                            // as judged by IsNullOrEmpty, relate to no queue. The loop checks
                            // every terminal for every queue.
                            if (terminal.OrdersPredicate != null && !terminal.OrdersPredicate.ShowQueueCodes.IsNullOrEmpty() &&
                                terminal.OrdersPredicate.ShowQueueCodes.Contains(queue.Code))
                            {
                                queueRelatedTerminalCodes[queue.Code].Add(terminal.Code);
                            }
                        }
                    }
                }

                // The new maps are built outside the lock, so the write lock covers only the
                // reference swap and the counts.
                _configLock.EnterWriteLock();
                try
                {
                    _terminals = terminals;
                    _queues = queues;
                    _queueRelatedTerminalCodes = queueRelatedTerminalCodes;

                    TerminalsCount = _terminals.Count;
                    QueuesCount = _queues.Count;
                }
                finally
                {
                    _configLock.ExitWriteLock();
                }
            }

        }
    }
}
