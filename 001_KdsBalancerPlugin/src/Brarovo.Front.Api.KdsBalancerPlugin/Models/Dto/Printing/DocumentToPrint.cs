/*
 * Mutable print record: document text, its hash, the item it belongs to and a print count.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Printing;

public sealed class DocumentToPrint
{
    public string DocumentString { get; set; }

    public string Hash { get; set; }

    public Guid ItemId { get; set; }

    public int PrintCount { get; set; }
}
