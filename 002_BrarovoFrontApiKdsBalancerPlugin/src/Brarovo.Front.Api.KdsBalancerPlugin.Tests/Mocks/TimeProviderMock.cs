using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

/// <inheritdoc cref="TimeProvider"/>
internal sealed class TimeProviderMock : TimeProvider
{
    /// <summary>
    /// Time is frozen: every GetUtcNow call returns the constructor value unchanged.
    /// </summary>
    private readonly DateTimeOffset _now;

    /// <summary>
    /// Initialized a new instance of <see cref="TimeProviderMock"/>.
    /// </summary>
    /// <param name="now">The now value.</param>
    public TimeProviderMock(DateTimeOffset now)
    {
        _now = now;
    }

    /// <inheritdoc/>
    public override DateTimeOffset GetUtcNow()
    {
        return _now;
    }
}
