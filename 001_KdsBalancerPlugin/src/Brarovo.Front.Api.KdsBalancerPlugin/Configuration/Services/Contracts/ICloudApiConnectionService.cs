/*
 * Read-only view of the cloud API connection state; disposing it ends status tracking.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;

public interface ICloudApiConnectionService : IDisposable
{
    CloudApiConnectionState State { get; }
}
