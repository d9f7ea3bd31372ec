/*
 * Builds a CloudService from a mocked logger and a mocked configuration manager, with the instance
 * created fresh for each test since xUnit constructs the class per test.
 */
using System;
using AutoFixture;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed class CloudServiceTests
    {
        private readonly CloudService _sut;
        private readonly Mock<IPluginLogger> _loggerMock = new();
        private readonly Mock<IConfigurationManager> _configurationManagerMock = new();

        public CloudServiceTests()
        {
            // The mocks are loose, so any member the constructor calls on them returns defaults
            // rather than throwing.
            _sut = new CloudService(_loggerMock.Object, _configurationManagerMock.Object);
        }
    }
} 
