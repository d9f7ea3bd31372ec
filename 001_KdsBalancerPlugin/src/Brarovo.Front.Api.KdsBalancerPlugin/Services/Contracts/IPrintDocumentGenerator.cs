/*
 * Produces print document markup as strings: a pick list for a kitchen order and line, and a
 * special grill slip for one order item.
 */
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IPrintDocumentGenerator
{
    string GeneratePickListDocument(IKitchenOrder kitchenOrder, IProductTagGroup smartGrillTag, string lineName);

    string GenerateSpecGrillDocument(IKitchenOrder kitchenOrder, IProductTagGroup sgTag, IProductTagGroup psgTag,
        string cashName, string lineName, Guid orderItemId);
}
