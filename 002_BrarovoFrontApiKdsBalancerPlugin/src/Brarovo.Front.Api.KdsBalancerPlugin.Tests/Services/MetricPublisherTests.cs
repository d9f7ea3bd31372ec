/*
 * Runs MetricPublisher's non-public ExecuteAsync loop through reflection over mocked metrics and
 * checks two things: a token cancelled up front ends it without an exception, and each metric
 * kind's Value shows up in the text passed to the logger. Every metric mock has a zero LogInterval
 * so it is due at once. Each logging test sets up Information to cancel the token, so the first
 * logged entry is what ends the run. The assertions search the logged string for the literal
 * fragment "Value": followed by the number, so they depend on that property name and on
 * dot-decimal formatting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AutoFixture;
using AutoFixture.AutoMoq;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public class MetricPublisherTests
    {
        private readonly IFixture _fixture;
        private readonly Mock<IPluginLogger> _loggerMock;
        private readonly MetricPublisher _sut;

        public MetricPublisherTests()
        {
            // AutoMoq lets the fixture build any type; here it only supplies random names and
            // numbers.
            _fixture = new Fixture().Customize(new AutoMoqCustomization());
            _loggerMock = new Mock<IPluginLogger>();

            // The shared publisher's random gauge and counter are used only by the pre-cancelled
            // test, where their values never matter.
            var gauge = CreateGauge(_fixture.Create<double>());
            var counter = CreateCounter(_fixture.Create<long>());
            var metrics = new List<IMetric> { gauge, counter };

            _sut = new MetricPublisher(_loggerMock.Object, metrics);
        }

        [Fact]
        public async Task ExecuteAsync_WhenCancellationRequestedBeforeStart_ExitsImmediately()
        {
            // Arrange
            var cts = new CancellationTokenSource();
            // Cancelling before the call means the loop sees a cancelled token on entry;
            // Record.ExceptionAsync also catches a synchronous throw from Invoke, so any escape
            // fails the assertion.
            cts.Cancel();

            // Act
            var exception = await Record.ExceptionAsync(() => Call_ExecuteAsync(_sut, cts));

            // Assert
            Assert.Null(exception);
        }

        [Fact]
        public async Task ExecuteAsync_WithCounterMetric_LogsAtLeastOnceWithCorrectValue()
        {
            // Arrange
            var cts = new CancellationTokenSource();
            // Chosen so the assertion can look for the plain integer text 42 after "Value":.
            ICounterMetric counter = CreateCounter(42);

            // The cancel inside the callback is what stops the publisher after its first log, so
            // the awaited call returns.
            _loggerMock
                .Setup(l => l.Information(It.IsAny<string>()))
                .Callback<string>(json => { 
                    cts.Cancel();
                });

            // Act
            await Call_ExecuteAsync(new MetricPublisher(_loggerMock.Object, [counter]), cts);

            // Assert
            _loggerMock.Verify(l => l.Information(It.IsAny<string>()), Times.AtLeastOnce);
            // Checks content separately from the call count; any one logged string containing
            // "Value":42 passes.
            _loggerMock.Verify(l => l.Information(It.Is<string>(j => j.Contains("\"Value\":42"))), Times.AtLeastOnce);
        }

        [Fact]
        public async Task ExecuteAsync_WithGaugeMetric_LogsAtLeastOnceWithCorrectValue()
        {
            // Arrange
            var cts = new CancellationTokenSource();
            // The double 3.14 is expected to appear as the text 3.14, in shortest round-trip form
            // with a dot.
            IGaugeMetric gauge = CreateGauge(3.14);

            _loggerMock
                .Setup(l => l.Information(It.IsAny<string>()))
                .Callback<string>(json => { 
                    cts.Cancel();
                });

            // Act
            await Call_ExecuteAsync(new MetricPublisher(_loggerMock.Object, [gauge]), cts);

            // Assert
            _loggerMock.Verify(l => l.Information(It.IsAny<string>()), Times.AtLeastOnce);
            _loggerMock.Verify(l => l.Information(It.Is<string>(j => j.Contains("\"Value\":3.14"))), Times.AtLeastOnce);
        }

        [Fact]
        public async Task ExecuteAsync_WithPerformanceCounterMetric_LogsAtLeastOnceWithCorrectValue()
        {
            // Arrange
            var cts = new CancellationTokenSource();
            // 75.5 is 151/2, exact in a float, so widening or formatting it yields 75.5 with no
            // extra digits.
            IPerformanceCounterMetric performanceCounter = CreatePerformanceCounter(75.5f);

            _loggerMock
                .Setup(l => l.Information(It.IsAny<string>()))
                .Callback<string>(json => { 
                    cts.Cancel();
                });

            // Act
            await Call_ExecuteAsync(new MetricPublisher(_loggerMock.Object, [performanceCounter]), cts);

            // Assert
            _loggerMock.Verify(l => l.Information(It.IsAny<string>()), Times.AtLeastOnce);
            _loggerMock.Verify(l => l.Information(It.Is<string>(j => j.Contains("\"Value\":75.5"))), Times.AtLeastOnce);
        }

        /// <summary>
        /// These three helpers differ only in metric interface and value type; each gives a random
        /// name and a zero interval so the metric is logged on the first pass.
        /// </summary>
        private ICounterMetric CreateCounter(long value)
        {
            var counterMock = new Mock<ICounterMetric>();
            counterMock.SetupGet(m => m.Name).Returns(_fixture.Create<string>());
            counterMock.SetupGet(m => m.LogInterval).Returns(TimeSpan.Zero);
            counterMock.SetupGet(m => m.Value).Returns(value);
            return counterMock.Object;
        }

        private IGaugeMetric CreateGauge(double value)
        {
            var gaugeMock = new Mock<IGaugeMetric>();
            gaugeMock.SetupGet(m => m.Name).Returns(_fixture.Create<string>());
            gaugeMock.SetupGet(m => m.LogInterval).Returns(TimeSpan.Zero);
            gaugeMock.SetupGet(m => m.Value).Returns(value);
            return gaugeMock.Object;
        }

        private IPerformanceCounterMetric CreatePerformanceCounter(float value)
        {
            var mock = new Mock<IPerformanceCounterMetric>();
            mock.SetupGet(m => m.Name).Returns(_fixture.Create<string>());
            mock.SetupGet(m => m.LogInterval).Returns(TimeSpan.Zero);
            mock.SetupGet(m => m.Value).Returns(value);
            return mock.Object;
        }

        /// <summary>
        /// Resolved once per test class; if ExecuteAsync were renamed or made public this would be
        /// null and the first test to touch it would fail with a TypeInitializationException.
        /// </summary>
        private static readonly MethodInfo s_ExecuteAsyncMethod =
            typeof(MetricPublisher)
                .GetMethod("ExecuteAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;

        private Task Call_ExecuteAsync(MetricPublisher instance, CancellationTokenSource cts)
        {
            // Passes the token as the only argument, so ExecuteAsync must keep a single
            // CancellationToken parameter and return a Task for this cast to work.
            return (Task)s_ExecuteAsyncMethod.Invoke(instance, new object?[] { cts.Token })!;
        }
    }
} 
