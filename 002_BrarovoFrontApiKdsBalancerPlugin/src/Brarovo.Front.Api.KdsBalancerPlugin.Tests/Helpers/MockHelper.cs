/*
 * Builds an IMetricProvider mock whose GetCounter and GetGauge accept any name, so code under test
 * can request metrics without a real provider.
 */
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers
{
    /// <summary>
    /// Хелпер для создания мок-объектов.
    /// </summary>
    internal static class MockHelper
    {
        /// <summary>
        /// Возвращает мок провайдера метрик с настроенным поведением.
        /// </summary>
        public static Mock<IMetricProvider> GetDefaultMetricProviderMock()
        {
            var metricProviderMock = new Mock<IMetricProvider>();

            // Mock.Of runs once here, so every GetCounter call returns the same ICounterMetric
            // mock whatever the name; GetGauge works the same way. The Mock itself is returned so
            // tests can add setups or verify calls.
            metricProviderMock
                .Setup(p => p.GetCounter(It.IsAny<string>()))
                .Returns(Mock.Of<ICounterMetric>());

            metricProviderMock
                .Setup(p => p.GetGauge(It.IsAny<string>()))
                .Returns(Mock.Of<IGaugeMetric>());

            return metricProviderMock;
        }
    }
}
