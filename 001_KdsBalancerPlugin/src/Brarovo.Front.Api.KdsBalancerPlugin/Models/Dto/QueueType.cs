/*
 * Mutable queue type settings: identity, code, and either every cooking place or only the listed
 * ones.
 */
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

public sealed class QueueType
{
    public string Id { get; set; }

    public string Name { get; set; }

    public int Code { get; set; }

    public bool UseAllCookingPlaces { get; set; }

    public List<Guid> CookingPlaces { get; set; }
}
