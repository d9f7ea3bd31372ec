/*
 * Tests the background service that clears every registered cache and the database's old data at a
 * configured hour and minute of the day. Each test fixes the clock through a time provider stub,
 * starts ExecuteAsync without awaiting it, waits a few real seconds, then checks with Moq which
 * clearing calls ran. It also checks that the running task has neither faulted nor been cancelled.
 * The logger and database mocks held in fields are shared with CreateSut, so a setup made on the
 * database mock inside a test reaches the service built in that test. Each test cancels its token
 * at the end to stop the background loop.
 */
using FluentAssertions;
using FluentAssertions.Execution;
using Microsoft.Extensions.Logging;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.BackgroundServices;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.BackgroundServices;

public sealed class CacheClearingServiceTests
{
    /// <summary>
    /// xUnit builds a new instance of this class for every test case, so these mocks start each
    /// test with no setups or recorded calls.
    /// </summary>
    private readonly Mock<IPluginLogger> _pluginLoggerMock;
    private readonly Mock<IDbContext> _dbContextMock;

    public CacheClearingServiceTests()
    {
        _pluginLoggerMock = new Mock<IPluginLogger>();
        _dbContextMock = new Mock<IDbContext>();
    }

    /// <summary>
    /// Each row gives a scheduled hour and minute against a current time of 13:00. Rows before it,
    /// such as 12:58, and after it, such as 13:02, all expect nothing within one second. So a time
    /// already passed today must not trigger at start, and a time two minutes ahead must not fire
    /// early.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 13, 0)]
    [InlineData(6, 40, 13, 0)]
    [InlineData(7, 34, 13, 0)]
    [InlineData(12, 58, 13, 0)]
    [InlineData(13, 2, 13, 0)]
    [InlineData(18, 21, 13, 0)]
    public async Task Execute_TimeIsNotYet_ShouldBeScheduled(int hour, int minute, int currentHour, int currentMinute)
    {
        //  Arrange.
        DateTimeOffset time = new(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, currentHour, currentMinute, 0, TimeSpan.Zero);
        // The instant is built at offset zero and then shifted back by the local offset, so read
        // in local time it shows currentHour:currentMinute. With a local offset of +3 hours, 13:00
        // at offset zero becomes 10:00 UTC, which is 13:00 local.
        time = time.Add(-DateTimeOffset.Now.Offset);

        Mock<IHasCache> cacheServiceMock = new();

        CacheClearingService cacheClearingService = CreateSut([cacheServiceMock.Object],
            new TimeProviderMock(time),
            CreateSettings(hour, minute)
        );

        //  Act.
        using CancellationTokenSource cancellationTokenSource = new();
        // Not awaited: ExecuteAsync keeps running in the background, and the test only observes it
        // after the delay.
        Task executing = cacheClearingService.ExecuteAsync(cancellationTokenSource.Token);
        await Task.Delay(TimeSpan.FromSeconds(1));

        //  Assert.
        cacheServiceMock.Verify(c => c.ClearCache(), Times.Never);
        _dbContextMock.Verify(d => d.ClearOldData(), Times.Never);

        using (new AssertionScope())
        {
            // A loop that is still running is neither cancelled nor faulted, so these checks
            // confirm the service did not stop itself or throw during the wait.
            executing.IsCanceled.Should().BeFalse();
            executing.Exception.Should().BeNull();
        }
        // Cancelling stops the background loop before the using declaration disposes the token
        // source.
        cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// The current time sits one second before the scheduled minute, for example 12:59:59 against
    /// 13:00, so the trigger point falls inside the wait.
    /// </summary>
    [Theory]
    [InlineData(13, 0, 12, 59, 59)]
    [InlineData(3, 0, 2, 59, 59)]
    public async Task Execute_TimeIsUp_ShouldBeTriggered(int hour, int minute, int currentHour, int currentMinute, int currentSecond)
    {
        //  Arrange.
        DateTimeOffset time = new(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, currentHour, currentMinute, currentSecond, TimeSpan.Zero);
        time = time.Add(-DateTimeOffset.Now.Offset);

        Mock<IHasCache> cacheServiceMock = new();

        CacheClearingService cacheClearingService = CreateSut([cacheServiceMock.Object],
            new TimeProviderMock(time),
            CreateSettings(hour, minute)
        );

        //  Act.
        using CancellationTokenSource cancellationTokenSource = new();
        Task executing = cacheClearingService.ExecuteAsync(cancellationTokenSource.Token);
        // Waits until just past the next whole minute: with currentSecond 59 the delay is 1 + 60 -
        // 59 = 2 seconds.
        await Task.Delay(TimeSpan.FromSeconds(1 + 60 - currentSecond));

        //  Assert.
        cacheServiceMock.Verify(c => c.ClearCache(), Times.AtLeastOnce);
        // AtLeastOnce rather than Once leaves room for the loop to run again before cancellation.
        _dbContextMock.Verify(d => d.ClearOldData(), Times.AtLeastOnce);

        using (new AssertionScope())
        {
            executing.IsCanceled.Should().BeFalse();
            executing.Exception.Should().BeNull();
        }
        cancellationTokenSource.Cancel();
    }

    [Fact]
    public async Task Execute_TimeIsUp_HasCacheServiceThrowsException_DatabaseShouldBeCleared()
    {
        //  Arrange.
        DateTimeOffset time = new(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, 12, 59, 59, TimeSpan.Zero);
        time = time.Add(-DateTimeOffset.Now.Offset);

        Mock<IHasCache> cacheServiceMock = new();
        // The cache service throws on clearing, yet the database cleanup must still run, so one
        // failing step does not abort the whole pass.
        cacheServiceMock.Setup(c => c.ClearCache()).Throws(new Exception());

        CacheClearingService cacheClearingService = CreateSut([cacheServiceMock.Object],
            new TimeProviderMock(time),
            CreateSettings(13, 0)
        );

        //  Act.
        using CancellationTokenSource cancellationTokenSource = new();
        Task executing = cacheClearingService.ExecuteAsync(cancellationTokenSource.Token);
        // Three seconds covers the one-second gap from 12:59:59 to 13:00 plus a margin.
        await Task.Delay(TimeSpan.FromSeconds(3));

        //  Assert.
        cacheServiceMock.Verify(c => c.ClearCache(), Times.AtLeastOnce);
        _dbContextMock.Verify(d => d.ClearOldData(), Times.AtLeastOnce);

        using (new AssertionScope())
        {
            executing.IsCanceled.Should().BeFalse();
            executing.Exception.Should().BeNull();
        }
        cancellationTokenSource.Cancel();
    }

    [Fact]
    public async Task Execute_TimeIsUp_HasCacheServiceThrowsException_AnotherCacheServiceShouldBeCleared()
    {
        //  Arrange.
        DateTimeOffset time = new(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, 12, 59, 59, TimeSpan.Zero);
        time = time.Add(-DateTimeOffset.Now.Offset);

        Mock<IHasCache> cacheServiceWithExceptionMock = new();
        cacheServiceWithExceptionMock.Setup(c => c.ClearCache()).Throws(new Exception());

        Mock<IHasCache> anotherCacheServiceMock = new();

        // The throwing service comes first in the array, so the second one being cleared shows
        // that a failure does not skip the services after it.
        CacheClearingService cacheClearingService = CreateSut([cacheServiceWithExceptionMock.Object, anotherCacheServiceMock.Object],
            new TimeProviderMock(time),
            CreateSettings(13, 0)
        );

        //  Act.
        using CancellationTokenSource cancellationTokenSource = new();
        Task executing = cacheClearingService.ExecuteAsync(cancellationTokenSource.Token);
        await Task.Delay(TimeSpan.FromSeconds(3));

        //  Assert.
        cacheServiceWithExceptionMock.Verify(c => c.ClearCache(), Times.AtLeastOnce);
        anotherCacheServiceMock.Verify(c => c.ClearCache(), Times.AtLeastOnce);
        _dbContextMock.Verify(d => d.ClearOldData(), Times.AtLeastOnce);

        using (new AssertionScope())
        {
            executing.IsCanceled.Should().BeFalse();
            executing.Exception.Should().BeNull();
        }
        cancellationTokenSource.Cancel();
    }

    [Fact]
    public async Task Execute_TimeIsUp_DatabaseClearingThrowsException_ServicesWithCacheShouldBeCleared()
    {
        //  Arrange.
        DateTimeOffset time = new(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, 12, 59, 59, TimeSpan.Zero);
        time = time.Add(-DateTimeOffset.Now.Offset);

        Mock<IHasCache> cacheServiceMock = new();
        // This setup on the shared field mock affects the service built below, because CreateSut
        // passes the same _dbContextMock.
        _dbContextMock.Setup(c => c.ClearOldData()).Throws(new Exception());

        CacheClearingService cacheClearingService = CreateSut([cacheServiceMock.Object],
            new TimeProviderMock(time),
            CreateSettings(13, 0)
        );

        //  Act.
        using CancellationTokenSource cancellationTokenSource = new();
        Task executing = cacheClearingService.ExecuteAsync(cancellationTokenSource.Token);
        await Task.Delay(TimeSpan.FromSeconds(3));

        //  Assert.
        cacheServiceMock.Verify(c => c.ClearCache(), Times.AtLeastOnce);
        _dbContextMock.Verify(d => d.ClearOldData(), Times.AtLeastOnce);

        using (new AssertionScope())
        {
            executing.IsCanceled.Should().BeFalse();
            executing.Exception.Should().BeNull();
        }
        cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Builds the service under test from the shared logger and database mocks plus the caches,
    /// clock and settings chosen by each test.
    /// </summary>
    private CacheClearingService CreateSut(IHasCache[] services, TimeProvider timeProvider, PluginSettings settings)
    {
        return new CacheClearingService(_pluginLoggerMock.Object, services, timeProvider, settings, _dbContextMock.Object);
    }

    private static PluginSettings CreateSettings(int hour, int minute)
    {
        // Only the final CacheClearingSettings depends on the arguments. The other values are
        // fixed literals, an empty balancing parameter array, or random specimens from the shared
        // fixture.
        return new PluginSettings(
            SpecimenFactory.Create<string>(TestHelper.Fixture),
            SpecimenFactory.Create<BalancingMode>(TestHelper.Fixture),
            balancingParameters: Array.Empty<BalancingParameters>(),
            SpecimenFactory.Create<string>(TestHelper.Fixture),
            SpecimenFactory.Create<string>(TestHelper.Fixture),
            SpecimenFactory.Create<int>(TestHelper.Fixture),
            false,
            false,
            30,
            true,
            LogLevel.Information,
            24,
            new CacheClearingSettings(
                hour,
                minute
            )
        );
    }
}
