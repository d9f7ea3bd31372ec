/*
 * Kitchen order item row linked to its order by OrderId, holding product, quantity, name,
 * processing status and flags. Create stamps DateCreated with local time. Delete only sets
 * IsDeleted, so the row stays in the table with the flag until ClearOldData removes it by age. The
 * cascade from Order also removes it when the parent order row is deleted.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class OrderItem
{
    public const string TableName = "\"OrderItem\"";

    public Guid Id { get; private set; }

    public Guid OrderId { get; private set; }

    public Guid ProductId { get; private set; }

    public decimal ProductQuantity { get; private set; }

    public string Name { get; private set; }

    public KitchenOrderItemProcessingStatus ProcessingStatus { get; private set; }

    public bool IsDeleted { get; private set; }

    public bool IsSeparate { get; private set; }

    public DateTime DateCreated { get; set; }

    private OrderItem()
    {
    }

    public static OrderItem Create(Guid id, Guid orderId, Guid productId, decimal productQuantity, string name,
        KitchenOrderItemProcessingStatus processingStatus, bool isDeleted, bool isSeparate)
    {
        return new OrderItem
        {
            Id = id,
            OrderId = orderId,
            ProductId = productId,
            ProductQuantity = productQuantity,
            Name = name,
            ProcessingStatus = processingStatus,
            IsDeleted = isDeleted,
            IsSeparate = isSeparate,
            DateCreated = DateTime.Now
        };
    }

    public void Delete() => IsDeleted = true;

    public void UpdateStatus(KitchenOrderItemProcessingStatus processingStatus) => ProcessingStatus = processingStatus;
}
