/*
 * Kitchen order row with number, order status, kitchen state and SkipCar flag. Create fills every
 * column, stamps DateCreated with local time, and starts an empty item list. OrderItems is a list
 * and not a column: QueryHelpers leaves enumerable properties out of inserts, so items are stored
 * as separate OrderItem rows. The mutators change one field each and write nothing to the database
 * themselves.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class Order
{
    public const string TableName = "\"Order\"";

    public Guid Id { get; private set; }

    public int OrderNumber { get; private set; }

    public OrderStatus OrderStatus { get; private set; }

    public KitchenOrderState State { get; private set; }

    public bool SkipCar { get; private set; }

    public DateTime DateCreated { get; set; }

    public List<OrderItem> OrderItems { get; private set; }

    private Order()
    {
    }

    public static Order Create(Guid orderId, int number, OrderStatus status, KitchenOrderState state, bool skipCar)
    {
        return new Order
        {
            Id = orderId,
            OrderNumber = number,
            OrderStatus = status,
            State = state,
            SkipCar = skipCar,
            DateCreated = DateTime.Now,
            OrderItems = new List<OrderItem>()
        };
    }

    public void AddItem(OrderItem item)
    {
        // OrderItems can be null on an instance built through the private constructor without
        // Create, so the list is created on first use.
        OrderItems ??= new List<OrderItem>();
        OrderItems.Add(item);
    }

    /// <summary>
    /// Replaces the list reference; passing null leaves OrderItems null until AddItem is called.
    /// </summary>
    public void SetOrderItems(List<OrderItem> orderItems) => OrderItems = orderItems;

    public void SetSkipCarStatus(bool skipCar) => SkipCar = skipCar;

    public void UpdateOrderStatus(OrderStatus orderStatus) => OrderStatus = orderStatus;

    public void UpdateState(KitchenOrderState state) => State = state;
}
