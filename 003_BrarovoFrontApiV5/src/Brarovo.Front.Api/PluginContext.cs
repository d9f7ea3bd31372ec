using System;
using System.Threading;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api
{
	/// <summary>
	/// Process-wide access point for the plugin's host services. Initialize must run once before
	/// any static member is read, or those members throw InvalidOperationException. Uninitialize
	/// clears it so Initialize can run again.
	/// </summary>
	public sealed class PluginContext
	{
		private PluginContext([NotNull] IServiceProvider services, [NotNull] Action shutdownSignal, [NotNull] ILog log)
		{
			if (services == null)
				throw new ArgumentNullException(nameof(services));
			if (shutdownSignal == null)
				throw new ArgumentNullException(nameof(shutdownSignal));
			if (log == null)
				throw new ArgumentNullException(nameof(log));

			this.services = services;
			this.shutdownSignal = shutdownSignal;
			this.log = log;
			// Operations is resolved once, here. The other three services are resolved on first
			// access through their Lazy wrappers.
			operations = services.GetService<IOperationService>();
			notifications = CreateLazyFor<INotificationService>();
			integration = CreateLazyFor<IPluginIntegrationService>();
			licensing = CreateLazyFor<ILicensingService>();
		}

		[NotNull]
		[Pure]
		private Lazy<TService> CreateLazyFor<TService>() where TService : class
		{
			// ExecutionAndPublication runs the factory at most once, even when several threads
			// touch the value first. An exception from the factory is cached and rethrown on every
			// later access.
			return new Lazy<TService>(
				() => services.GetService<TService>(),
				LazyThreadSafetyMode.ExecutionAndPublication);
		}

		/// <summary>
		/// Инициализирует контекст плагина для работы с объектами API.
		/// </summary>
		/// <param name="services">Провайдер сервисов.</param>
		/// <param name="shutdownSignal">Действие, отображающее запрос на завешение работы плагина.</param>
		/// <param name="log">Журнальные файлы.</param>
		public static void Initialize([NotNull] IServiceProvider services, [NotNull] Action shutdownSignal, [NotNull] ILog log)
		{
			// The context is built before the exchange, so null arguments throw before any shared
			// state changes. If a concurrent caller loses the race, its context is discarded.
			var context = new PluginContext(services, shutdownSignal, log);
			// This sets instance only while it is still null. A second Initialize throws and
			// leaves the first context in place.
			if (Interlocked.CompareExchange(ref instance, context, null) != null)
				throw new InvalidOperationException("Plugin context has already been initialized.");
		}

		[PublicAPI]
		public static void Uninitialize()
		{
			instance = null;
		}

		/// <summary>
		/// Журнальные файлы.
		/// </summary>
		[PublicAPI]
		[NotNull]
		public static ILog Log => Instance.log;

		/// <summary>
		/// Провайдер сервисов.
		/// </summary>
		[PublicAPI]
		[NotNull]
		public static IServiceProvider Services => Instance.services;

		/// <summary>
		/// Cервис для выполнения операций.
		/// </summary>
		[PublicAPI]
		[NotNull]
		public static IOperationService Operations => Instance.operations;

		/// <summary>
		/// Cервис уведомлений. Определяет способ уведомления пользователя.
		/// </summary>
		[PublicAPI]
		[NotNull]
		public static INotificationService Notifications => Instance.notifications.Value;

		/// <summary>
		/// Сервис интеграции плагинов.
		/// </summary>
		[PublicAPI]
		[NotNull]
		public static IPluginIntegrationService Integration => Instance.integration.Value;

		/// <summary>
		/// Cервис на основе лицензирования.
		/// </summary>
		[PublicAPI]
		[NotNull]
		public static ILicensingService Licensing => Instance.licensing.Value;

		/// <summary>
		/// Подаёт сигнал о необходимости корректно завершить работу плагина.
		/// </summary>
		/// <param name="reason">Причина завершения работы плагина (должна быть понятной пользователю).</param>
		[PublicAPI]
		public static void Shutdown(string reason = null)
		{
			// Reading Log first means an uninitialized context throws here, before the signal. A
			// null reason omits the parentheses, giving "Plugin requested for shutdown". A reason
			// of "update" gives "Plugin requested for shutdown (update)".
			Log.Info("Plugin requested for shutdown" + (reason != null ? $" ({reason})" : string.Empty));
			Instance.shutdownSignal();
		}

		[NotNull]
		private static PluginContext Instance
		{
			get
			{
				// The field is read once into a local, so a concurrent Uninitialize cannot turn
				// the checked value into a null return.
				var currentInstance = instance;
				if (currentInstance == null)
					throw new InvalidOperationException("Plugin context isn't initialized.");
				return currentInstance;
			}
		}

		[NotNull]
		private readonly IServiceProvider services;

		[NotNull]
		private readonly Action shutdownSignal;

		[NotNull]
		private readonly ILog log;

		private readonly IOperationService operations;

		private readonly Lazy<INotificationService> notifications;

		private readonly Lazy<IPluginIntegrationService> integration;

		private readonly Lazy<ILicensingService> licensing;

		[CanBeNull]
		private static PluginContext instance;
	}
}
