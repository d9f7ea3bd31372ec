/*
 * Checks the process-wide PluginContext. Initialize exposes the host services it looks up in the
 * provider, along with the given log, and a second Initialize throws. Shutdown logs its reason
 * once and invokes the shutdown callback. The tests run in the non-parallel PluginContext
 * collection because they share this static state.
 */
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    [Collection(FrontApiCollection.Name)]
    public sealed class PluginContextTests
    {
        [Fact]
        public void Initialize_HandsOutTheHostServices()
        {
            var notifications = Mock.Of<INotificationService>();
            var integration = Mock.Of<IPluginIntegrationService>();
            var log = Mock.Of<ILog>();
            var operations = Mock.Of<IOperationService>();
            var services = new Mock<IServiceProvider>();
            services.Setup(s => s.GetService(typeof(IOperationService))).Returns(operations);
            services.Setup(s => s.GetService(typeof(INotificationService))).Returns(notifications);
            services.Setup(s => s.GetService(typeof(IPluginIntegrationService))).Returns(integration);
            // Clears any context left by an earlier test, since Initialize throws once a context
            // is set.
            PluginContext.Uninitialize();

            PluginContext.Initialize(services.Object, () => { }, log);

            PluginContext.Operations.Should().BeSameAs(operations);
            PluginContext.Notifications.Should().BeSameAs(notifications);
            PluginContext.Integration.Should().BeSameAs(integration);
            PluginContext.Log.Should().BeSameAs(log);
        }

        [Fact]
        public void Initialize_Twice_IsRefused()
        {
            // This call already initializes the context, so the Initialize below is the second
            // one.
            FrontApiCollection.InitializePluginContext();

            var again = () => PluginContext.Initialize(Mock.Of<IServiceProvider>(), () => { }, Mock.Of<ILog>());

            again.Should().Throw<InvalidOperationException>();
        }

        [Fact]
        public void Shutdown_LogsTheReasonAndSignalsTheHost()
        {
            var signalled = false;
            var log = new Mock<ILog>();
            // The lambda passed here is the shutdown signal; it sets the flag when Shutdown
            // reaches the host.
            FrontApiCollection.InitializePluginContext(() => signalled = true, log.Object);

            PluginContext.Shutdown("licence expired");

            signalled.Should().BeTrue();
            log.Verify(l => l.Info(It.Is<string>(m => m.Contains("licence expired"))), Times.Once);
        }
    }
}
