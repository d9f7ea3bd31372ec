using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

/// <inheritdoc cref="IRestaurantSection"/>
internal sealed class RestaurantSectionMock : IRestaurantSection
{
    /// <inheritdoc/>
    public Guid Id { get; set; }

    /// <inheritdoc/>
    public string Name { get; set; } = null!;

    /// <inheritdoc/>
    public IReadOnlyList<ITable> Tables { get; set; } = null!;

    /// <inheritdoc/>
    public ITerminalsGroup TerminalsGroup { get; set; } = null!;

    /// <inheritdoc/>
    public bool OrderItemCommentsEnabled { get; set; }

    /// <inheritdoc/>
    public bool OrderItemsGroupingEnabled { get; set; }

    /// <inheritdoc/>
    public bool KitchenCoursesEnabled { get; set; }

    /// <inheritdoc/>
    public IOrderType? DefaultOrderType { get; set; }

    /// <inheritdoc/>
    public IPriceCategory? DefaultPriceCategory { get; set; }

    /// <inheritdoc/>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // NOP
    }
}
