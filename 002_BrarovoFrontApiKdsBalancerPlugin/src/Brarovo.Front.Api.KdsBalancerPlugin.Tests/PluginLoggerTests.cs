/*
 * Checks that PluginLogger passes a message on to the wrapped ILog only when the LogLevel in
 * PluginSettings allows that message's severity. Each theory builds a logger through
 * SetupPluginLogger, which wraps the shared mock together with settings from CreateSettings. It
 * sends one random message and then verifies the matching ILog call count through GetTimesAmount.
 * The InlineData tables set the expected filter: None blocks everything, and a configured level
 * lets through messages of its own severity or higher.
 */
using System;
using System.Collections.Generic;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Microsoft.Extensions.Logging;
using Xunit;


namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests
{
    /// <summary>
    /// Тестирует компонент PluginLogger.
    /// </summary>
    public sealed class PluginLoggerTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each InlineData row, so every case starts
        /// with a fresh mock and no calls recorded.
        /// </summary>
        private readonly Mock<ILog> _loggerMock;

        public PluginLoggerTests()
        {
            _loggerMock = new Mock<ILog>();
        }

        [Theory]
        [InlineData(LogLevel.None, false)]
        [InlineData(LogLevel.Trace, true)]
        [InlineData(LogLevel.Debug, true)]
        [InlineData(LogLevel.Information, true)]
        [InlineData(LogLevel.Warning, false)]
        [InlineData(LogLevel.Error, false)]
        [InlineData(LogLevel.Critical, false)]
        public void TryWriteInfoLog_LogOnlyAllowedLevel(LogLevel logLevel, bool shouldLog)
        {
            // A random string from AutoFixture means the Verify below can match only the exact
            // text that was passed in.
            var text = TestHelper.Fixture.Create<string>();
            
            var pluginLogger = SetupPluginLogger(logLevel);
            
            pluginLogger.Information(text);
            // Information messages must come through only when the configured level is Trace,
            // Debug or Information. For example, with Warning configured the expected count is
            // zero.
            _loggerMock.Verify(l => l.Info(text), GetTimesAmount(shouldLog));
            _loggerMock.Verify(l => l.InfoFormat(text, new object[] { }), Times.Never);
        }
        
        /// <summary>
        /// Warning messages pass at levels up to and including Warning, and are dropped at Error
        /// and Critical.
        /// </summary>
        [Theory]
        [InlineData(LogLevel.None, false)]
        [InlineData(LogLevel.Trace, true)]
        [InlineData(LogLevel.Debug, true)]
        [InlineData(LogLevel.Information, true)]
        [InlineData(LogLevel.Warning, true)]
        [InlineData(LogLevel.Error, false)]
        [InlineData(LogLevel.Critical, false)]
        public void TryWriteWarningLog_LogOnlyAllowedLevel(LogLevel logLevel, bool shouldLog)
        {
            var text = TestHelper.Fixture.Create<string>();

            var pluginLogger = SetupPluginLogger(logLevel);
            
            pluginLogger.Warning(text);
            _loggerMock.Verify(l => l.Warn(text), GetTimesAmount(shouldLog));
            _loggerMock.Verify(l => l.WarnFormat(text, new object[] { }), Times.Never);
        }

        /// <summary>
        /// Error messages pass at every configured level except None.
        /// </summary>
        [Theory]
        [InlineData(LogLevel.None, false)]
        [InlineData(LogLevel.Trace, true)]
        [InlineData(LogLevel.Debug, true)]
        [InlineData(LogLevel.Information, true)]
        [InlineData(LogLevel.Warning, true)]
        [InlineData(LogLevel.Error, true)]
        [InlineData(LogLevel.Critical, true)]
        public void TryWriteErrorLog_LogOnlyAllowedLevel(LogLevel logLevel, bool shouldLog)
        {
            var text = TestHelper.Fixture.Create<string>();

            var pluginLogger = SetupPluginLogger(logLevel);
            
            pluginLogger.Error(text);
            _loggerMock.Verify(l => l.Error(text), GetTimesAmount(shouldLog));
            _loggerMock.Verify(l => l.ErrorFormat(text, new object[] { }), Times.Never);
        }

        [Theory]
        [InlineData(LogLevel.None, false)]
        [InlineData(LogLevel.Trace, true)]
        [InlineData(LogLevel.Debug, true)]
        [InlineData(LogLevel.Information, true)]
        [InlineData(LogLevel.Warning, true)]
        [InlineData(LogLevel.Error, true)]
        [InlineData(LogLevel.Critical, true)]
        public void TryWriteErrorLogWithException_LogOnlyAllowedLevel(LogLevel logLevel, bool shouldLog)
        {
            // The exception is also created by AutoFixture, so the Verify can match this exact
            // instance.
            var exception = TestHelper.Fixture.Create<Exception>();
            var text = TestHelper.Fixture.Create<string>();

            var pluginLogger = SetupPluginLogger(logLevel);
            
            // The logger takes the exception first, but the verified ILog call takes the text
            // first and the exception second. This catches swapped arguments.
            pluginLogger.Error(exception, text);
            _loggerMock.Verify(l => l.Error(text, exception), GetTimesAmount(shouldLog));
            _loggerMock.Verify(l => l.ErrorFormat(text, new object[] { }), Times.Never);
        }

        /// <summary>
        /// The logger is built around the shared mock, so the Verify calls in each test see what
        /// this instance wrote.
        /// </summary>
        private PluginLogger SetupPluginLogger(LogLevel logLevel)
        {
            var settings = CreateSettings(logLevel);

            var pluginLogger = new PluginLogger(_loggerMock.Object, settings);
            return pluginLogger;
        }

        /// <summary>
        /// Only logLevel changes between cases. All other constructor arguments are fixed so they
        /// stay the same across the theory rows.
        /// </summary>
        private static PluginSettings CreateSettings(LogLevel logLevel)
        {
            string pluginName = "Brarovo.Front.Api.Test.KdsBalancerPlugin";
            BalancingMode balancingMode = BalancingMode.MinByOrderAmount;
            // Four balancing entries, each mapping one queue number to a single terminal code.
            // They only satisfy the PluginSettings constructor.
            IReadOnlyCollection<BalancingParameters> balancingParameters = new[]
                                                                           {
                                                                               new BalancingParameters(queue: 1, terminalCodes: new[] { "KVS01" }),
                                                                               new BalancingParameters(queue: 2, terminalCodes: new[] { "KVS02" }),
                                                                               new BalancingParameters(queue: 3, terminalCodes: new[] { "KVS03" }),
                                                                               new BalancingParameters(queue: 4, terminalCodes: new[] { "KVS24" })
                                                                           };
            const string specGrillTemplate = "SpecGrillTemplate.cshtml";
            const string pickListTemplate = "PickListTemplate.cshtml";
            const int clearTimeoutSec = 1800;
            const bool useReceiptTemplate = false;
            const bool compilePrintTemplates = false;
            const int configurationUpdatePeriodSec = 30;
            const bool isEnabled = true;
            const int historyClearingDepth = 24;
            // Cache clearing settings are filled in by AutoFixture because their content does not
            // matter for logging.
            var cacheClearingSettings = TestHelper.Fixture.Create<CacheClearingSettings>();
            
            // The arguments are passed in the constructor's positional order, with logLevel as the
            // eleventh.
            var settings = new PluginSettings(pluginName, 
                                              balancingMode, 
                                              balancingParameters, 
                                              specGrillTemplate, 
                                              pickListTemplate, 
                                              clearTimeoutSec, 
                                              useReceiptTemplate, 
                                              compilePrintTemplates, 
                                              configurationUpdatePeriodSec,
                                              isEnabled,
                                              logLevel,
                                              historyClearingDepth,
                                              cacheClearingSettings);
            return settings;
        }

        /// <summary>
        /// This returns a Func&lt;Times&gt; because Times.Once and Times.Never are passed as method
        /// groups, which fits the Verify overload that accepts a factory. A true flag means exactly
        /// one call is expected, and a false flag means none.
        /// </summary>
        private static Func<Times> GetTimesAmount(bool shouldLog)
        {
            return shouldLog ? Times.Once : Times.Never;
        }
    }
}
