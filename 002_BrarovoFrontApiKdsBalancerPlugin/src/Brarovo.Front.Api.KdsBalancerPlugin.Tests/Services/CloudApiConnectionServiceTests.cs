/*
 * Tests the service that tracks cloud API connection state against a mocked plugin context:
 * building it must subscribe once to the external notification, a status string pushed through
 * that subscription must change State, and Dispose must release the subscription. The test
 * constructor captures the callback the service hands to SubscribeToExternalNotification in
 * _notificationCallback. Tests can then simulate an incoming notification by calling it directly.
 * The setup has to exist before each service is created.
 */
using System;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Enums;
using Xunit;
using FluentAssertions;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public class CloudApiConnectionServiceTests
    {
        /// <summary>
        /// The setup matches only this exact name, so if the service subscribed under another name
        /// the callback would never be captured.
        /// </summary>
        private const string SubscriptionName = "CloudApiConnectionStatus";

        private readonly Mock<IPluginLogger> _mockLogger;
        private readonly Mock<IDisposable> _mockSubscription;
        private readonly Mock<IPluginContextService> _mockPluginContext;
        /// <summary>
        /// Not readonly because the mock's callback assigns it while the service constructor runs,
        /// after this test class is built.
        /// </summary>
        private Action<string> _notificationCallback;

        public CloudApiConnectionServiceTests()
        {
            _mockLogger = new Mock<IPluginLogger>();
            _mockSubscription = new Mock<IDisposable>();
            _mockPluginContext = new Mock<IPluginContextService>();

            // Records the callback the service registers and returns the mocked subscription, so
            // that Dispose_ShouldDisposeSubscription can check that the service disposes the very
            // object the context gave it.
            _mockPluginContext
                .Setup(p => p.SubscribeToExternalNotification(SubscriptionName, It.IsAny<Action<string>>()))
                .Callback<string, Action<string>>((name, callback) => _notificationCallback = callback)
                .Returns(_mockSubscription.Object);
        }

        [Fact]
        public void Ctor_ShouldSubscribeToNotifications_AndInitializeStateUnknown()
        {
            // Arrange & Act
            var service = new CloudApiConnectionService(
                _mockPluginContext.Object,
                _mockLogger.Object);

            // Assert
            service.State.Should().Be(CloudApiConnectionState.Unknown);
            // Times.Once also fails if the constructor subscribes twice, not only if it never
            // subscribes.
            _mockPluginContext.Verify(p =>
                p.SubscribeToExternalNotification(SubscriptionName, It.IsAny<Action<string>>()),
                Times.Once);
            _notificationCallback.Should().NotBeNull();
        }

        [Fact]
        public void Notification_ShouldUpdateState()
        {
            var service = new CloudApiConnectionService(_mockPluginContext.Object, _mockLogger.Object);

            // Calls the captured callback directly, as the plugin context would on a notification,
            // with the bare status name as payload.
            _notificationCallback("Alive");

            service.State.Should().Be(CloudApiConnectionState.Alive);
        }

        [Fact]
        public void Dispose_ShouldDisposeSubscription()
        {
            // Arrange
            var service = new CloudApiConnectionService(
                _mockPluginContext.Object,
                _mockLogger.Object);

            // Act
            service.Dispose();

            // Assert
            _mockSubscription.Verify(s => s.Dispose(), Times.Once);
        }
    }
} 
