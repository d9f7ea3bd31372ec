/*
 * Holds the recorded state of one order as a large mutable record, and serializes all twenty-five
 * properties by name through ISerializable. Identity, numbers, flags and times are plain values.
 * People, register and order type are references that may be null, while the section and four
 * collections are [NotNull] and checked by their setters. GroupPastOrders holds further PastOrder
 * objects, so serializing one order can write a tree of orders. GetObjectData writes the keys in
 * the same order the protected constructor reads them, and both lists must use the same names.
 */
#define JETBRAINS_ANNOTATIONS
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Data.Orders
{
	[Serializable]
	public class PastOrder : ISerializable
	{
		private Guid orderId;
		private int number;
		/// <summary>
		/// Plain references with no null check, unlike the guarded properties further down. Null is
		/// allowed here and round-trips as null.
		/// </summary>
		private OrderIdAndNum groupOrderInfo;
		private OrderIdAndNum sourceOrderInfo;
		/// <summary>
		/// Two independent flags. Nothing in this class keeps them consistent with each other or
		/// with the item and payment lists.
		/// </summary>
		private bool storned;
		private bool deleted;
		/// <summary>
		/// Stored exactly as given. Nothing here checks that CloseTime is later than OpenTime.
		/// </summary>
		private DateTime openTime;
		private DateTime closeTime;
		private IUser waiter;
		private IUser cashier;
		private ICashRegisterInfo cashRegister;
		private int cafeSessionNumber;
		private DateTime cafeSessionOpenTime;
		private Guid cafeSessionId;
		/// <summary>
		/// Unlike the other four collections, this list has no null check, so it may be null after
		/// construction or after deserialization.
		/// </summary>
		private IList<int> fiscalChequeNumbers;
		private int tableNumber;
		private IRestaurantSection restaurantSection;
		private IOrderType orderType;
		private IList<PastOrderItem> items;
		private IReadOnlyList<PastOrderPayment> payments;
		private IReadOnlyList<PastOrderHrsTransaction> cardTransactions;
		/// <summary>
		/// Holds other PastOrder objects, which makes the serialized form recursive. The setter
		/// rejects null, so an order with no group members needs an empty list.
		/// </summary>
		private IReadOnlyList<PastOrder> groupPastOrders;
		private string writeoffReason;
		/// <summary>
		/// May be null. When present, the dictionary object is written whole, so its concrete type
		/// must itself be serializable by the formatter in use.
		/// </summary>
		private IReadOnlyDictionary<string, string> publicExternalData;
		private string originName;

    /// <summary>
    /// Leaves RestaurantSection, Items, Payments, CardTransactions and GroupPastOrders null, even
    /// though they are marked [NotNull]. A caller must assign all five before serializing, or the
    /// written object cannot be read back.
    /// </summary>
    public PastOrder()
    {
    }

    public Guid OrderId
    {
      get
      {
        return this.orderId;
      }
      set
      {
        this.orderId = value;
      }
    }

    public int Number
    {
      get
      {
        return this.number;
      }
      set
      {
        this.number = value;
      }
    }

    public OrderIdAndNum GroupOrderInfo
    {
      get
      {
        return this.groupOrderInfo;
      }
      set
      {
        this.groupOrderInfo = value;
      }
    }

    public OrderIdAndNum SourceOrderInfo
    {
      get
      {
        return this.sourceOrderInfo;
      }
      set
      {
        this.sourceOrderInfo = value;
      }
    }

    public bool Storned
    {
      get
      {
        return this.storned;
      }
      set
      {
        this.storned = value;
      }
    }

    public bool Deleted
    {
      get
      {
        return this.deleted;
      }
      set
      {
        this.deleted = value;
      }
    }

    public DateTime OpenTime
    {
      get
      {
        return this.openTime;
      }
      set
      {
        this.openTime = value;
      }
    }

    public DateTime CloseTime
    {
      get
      {
        return this.closeTime;
      }
      set
      {
        this.closeTime = value;
      }
    }

    [CanBeNull]
    public IUser Waiter
    {
      get
      {
        return this.waiter;
      }
      set
      {
        this.waiter = value;
      }
    }

    [CanBeNull]
    public IUser Cashier
    {
      get
      {
        return this.cashier;
      }
      set
      {
        this.cashier = value;
      }
    }

    [CanBeNull]
    public ICashRegisterInfo CashRegister
    {
      get
      {
        return this.cashRegister;
      }
      set
      {
        this.cashRegister = value;
      }
    }

    public int CafeSessionNumber
    {
      get
      {
        return this.cafeSessionNumber;
      }
      set
      {
        this.cafeSessionNumber = value;
      }
    }

    public DateTime CafeSessionOpenTime
    {
      get
      {
        return this.cafeSessionOpenTime;
      }
      set
      {
        this.cafeSessionOpenTime = value;
      }
    }

    public Guid CafeSessionId
    {
      get
      {
        return this.cafeSessionId;
      }
      set
      {
        this.cafeSessionId = value;
      }
    }

    public IList<int> FiscalChequeNumbers
    {
      get
      {
        return this.fiscalChequeNumbers;
      }
      set
      {
        this.fiscalChequeNumbers = value;
      }
    }

    public int TableNumber
    {
      get
      {
        return this.tableNumber;
      }
      set
      {
        this.tableNumber = value;
      }
    }

    [NotNull]
    public IRestaurantSection RestaurantSection
    {
      get
      {
        return this.restaurantSection;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.restaurantSection = value;
      }
    }

    [CanBeNull]
    public IOrderType OrderType
    {
      get
      {
        return this.orderType;
      }
      set
      {
        this.orderType = value;
      }
    }

    [NotNull]
    public IList<PastOrderItem> Items
    {
      get
      {
        return this.items;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.items = value;
      }
    }

    [NotNull]
    public IReadOnlyList<PastOrderPayment> Payments
    {
      get
      {
        return this.payments;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.payments = value;
      }
    }

    [NotNull]
    public IReadOnlyList<PastOrderHrsTransaction> CardTransactions
    {
      get
      {
        return this.cardTransactions;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.cardTransactions = value;
      }
    }

    [NotNull]
    public IReadOnlyList<PastOrder> GroupPastOrders
    {
      get
      {
        return this.groupPastOrders;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.groupPastOrders = value;
      }
    }

    public string WriteoffReason
    {
      get
      {
        return this.writeoffReason;
      }
      set
      {
        this.writeoffReason = value;
      }
    }

    public IReadOnlyDictionary<string, string> PublicExternalData
    {
      get
      {
        return this.publicExternalData;
      }
      set
      {
        this.publicExternalData = value;
      }
    }

    public string OriginName
    {
      get
      {
        return this.originName;
      }
      set
      {
        this.originName = value;
      }
    }

    /// <summary>
    /// Reads the values in the same order GetObjectData writes them, each through its setter. A
    /// missing key throws SerializationException, and a null section or a null in any of the four
    /// guarded collections throws ArgumentNullException, so such a stream cannot be turned back
    /// into an order.
    /// </summary>
    protected PastOrder(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.OrderId = (Guid) info.GetValue("OrderId", typeof (Guid));
      this.Number = (int) info.GetValue("Number", typeof (int));
      this.GroupOrderInfo = (OrderIdAndNum) info.GetValue("GroupOrderInfo", typeof (OrderIdAndNum));
      this.SourceOrderInfo = (OrderIdAndNum) info.GetValue("SourceOrderInfo", typeof (OrderIdAndNum));
      this.Storned = (bool) info.GetValue("Storned", typeof (bool));
      this.Deleted = (bool) info.GetValue("Deleted", typeof (bool));
      this.OpenTime = (DateTime) info.GetValue("OpenTime", typeof (DateTime));
      this.CloseTime = (DateTime) info.GetValue("CloseTime", typeof (DateTime));
      this.Waiter = (IUser) info.GetValue("Waiter", typeof (IUser));
      this.Cashier = (IUser) info.GetValue("Cashier", typeof (IUser));
      this.CashRegister = (ICashRegisterInfo) info.GetValue("CashRegister", typeof (ICashRegisterInfo));
      this.CafeSessionNumber = (int) info.GetValue("CafeSessionNumber", typeof (int));
      this.CafeSessionOpenTime = (DateTime) info.GetValue("CafeSessionOpenTime", typeof (DateTime));
      this.CafeSessionId = (Guid) info.GetValue("CafeSessionId", typeof (Guid));
      this.FiscalChequeNumbers = (IList<int>) info.GetValue("FiscalChequeNumbers", typeof (IList<int>));
      this.TableNumber = (int) info.GetValue("TableNumber", typeof (int));
      // RestaurantSection is the first guarded property read. A null section here aborts
      // deserialization before Items and the other collections are read.
      this.RestaurantSection = (IRestaurantSection) info.GetValue("RestaurantSection", typeof (IRestaurantSection));
      this.OrderType = (IOrderType) info.GetValue("OrderType", typeof (IOrderType));
      // Items comes back as an IList, so callers can add or remove lines after reading. Payments,
      // CardTransactions and GroupPastOrders are exposed only through read-only list interfaces.
      this.Items = (IList<PastOrderItem>) info.GetValue("Items", typeof (IList<PastOrderItem>));
      this.Payments = (IReadOnlyList<PastOrderPayment>) info.GetValue("Payments", typeof (IReadOnlyList<PastOrderPayment>));
      this.CardTransactions = (IReadOnlyList<PastOrderHrsTransaction>) info.GetValue("CardTransactions", typeof (IReadOnlyList<PastOrderHrsTransaction>));
      // Each nested order in this list is rebuilt through this same constructor. Every group
      // member must therefore also have a non-null section and non-null collections.
      this.GroupPastOrders = (IReadOnlyList<PastOrder>) info.GetValue("GroupPastOrders", typeof (IReadOnlyList<PastOrder>));
      this.WriteoffReason = (string) info.GetValue("WriteoffReason", typeof (string));
      this.PublicExternalData = (IReadOnlyDictionary<string, string>) info.GetValue("PublicExternalData", typeof (IReadOnlyDictionary<string, string>));
      this.OriginName = (string) info.GetValue("OriginName", typeof (string));
    }

    /// <summary>
    /// Writes each property as it is, with no checks. For example, an order made with the default
    /// constructor and never given Items is written with a null Items value, and that value only
    /// fails in the constructor when read back.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("OrderId", this.OrderId);
      info.AddValue("Number", this.Number);
      info.AddValue("GroupOrderInfo", this.GroupOrderInfo);
      info.AddValue("SourceOrderInfo", this.SourceOrderInfo);
      info.AddValue("Storned", this.Storned);
      info.AddValue("Deleted", this.Deleted);
      info.AddValue("OpenTime", this.OpenTime);
      info.AddValue("CloseTime", this.CloseTime);
      info.AddValue("Waiter", this.Waiter);
      info.AddValue("Cashier", this.Cashier);
      info.AddValue("CashRegister", this.CashRegister);
      info.AddValue("CafeSessionNumber", this.CafeSessionNumber);
      info.AddValue("CafeSessionOpenTime", this.CafeSessionOpenTime);
      info.AddValue("CafeSessionId", this.CafeSessionId);
      info.AddValue("FiscalChequeNumbers", this.FiscalChequeNumbers);
      info.AddValue("TableNumber", this.TableNumber);
      info.AddValue("RestaurantSection", this.RestaurantSection);
      info.AddValue("OrderType", this.OrderType);
      info.AddValue("Items", this.Items);
      info.AddValue("Payments", this.Payments);
      info.AddValue("CardTransactions", this.CardTransactions);
      info.AddValue("GroupPastOrders", this.GroupPastOrders);
      info.AddValue("WriteoffReason", this.WriteoffReason);
      info.AddValue("PublicExternalData", this.PublicExternalData);
      info.AddValue("OriginName", this.OriginName);
    }
  }
}
