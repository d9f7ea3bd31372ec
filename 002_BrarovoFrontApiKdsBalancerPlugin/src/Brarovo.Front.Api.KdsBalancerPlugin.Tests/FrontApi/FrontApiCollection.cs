/*
 * Provides a shared xUnit collection and a helper that resets the process-wide PluginContext and
 * re-initializes it with a mocked service provider. The helper returns the IOperationService mock,
 * so tests can add setups afterwards.
 */
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    /// <summary>
    /// PluginContext is one per process: the tests that initialize it run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class FrontApiCollection
    {
        public const string Name = "PluginContext";

        public static Mock<IOperationService> InitializePluginContext(Action shutdownSignal = null, ILog log = null,
            INotificationService notifications = null)
        {
            var operations = new Mock<IOperationService>();
            var services = new Mock<IServiceProvider>();
            services.Setup(s => s.GetService(typeof(IOperationService))).Returns(operations.Object);
            services.Setup(s => s.GetService(typeof(INotificationService))).Returns(notifications);
            // Initialize refuses a second call, as PluginContextTests checks, so the context left
            // by the previous test is cleared first.
            PluginContext.Uninitialize();
            PluginContext.Initialize(services.Object, shutdownSignal ?? (() => { }), log ?? Mock.Of<ILog>());
            return operations;
        }
    }
}
