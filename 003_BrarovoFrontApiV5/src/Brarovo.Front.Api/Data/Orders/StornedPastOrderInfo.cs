/*
 * Holds an optional past-order reference and a required storno-order reference, along with a
 * cashier, cash register, section, order type, a list of PastOrderItem lines and a single payment.
 * All of these are serialized by name through ISerializable. StornoOrderInfo, RestaurantSection,
 * Items and Payment are checked for null by their setters. PastOrderInfo, Cashier, CashRegister
 * and OrderType may be null. The lines use the same PastOrderItem type as PastOrder, so their own
 * rules also apply when this object is read.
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
	public class StornedPastOrderInfo : ISerializable
	{
		/// <summary>
		/// Nullable, unlike StornoOrderInfo. The constructor reads this value first, and a null
		/// here is accepted, so reading continues.
		/// </summary>
		private OrderIdAndNum pastOrderInfo;
		/// <summary>
		/// Required, because the setter rejects null. However, a default-constructed instance holds
		/// null here until the property is set.
		/// </summary>
		private OrderIdAndNum stornoOrderInfo;
		private IUser cashier;
		private ICashRegisterInfo cashRegister;
		private IRestaurantSection restaurantSection;
		private IOrderType orderType;
		private IList<PastOrderItem> items;
		/// <summary>
		/// A single payment rather than a payment list, and its setter rejects null. The default
		/// constructor still leaves it null until it is assigned.
		/// </summary>
		private PastOrderPayment payment;

    public StornedPastOrderInfo()
    {
    }

    [CanBeNull]
    public OrderIdAndNum PastOrderInfo
    {
      get
      {
        return this.pastOrderInfo;
      }
      set
      {
        this.pastOrderInfo = value;
      }
    }

    [NotNull]
    public OrderIdAndNum StornoOrderInfo
    {
      get
      {
        return this.stornoOrderInfo;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.stornoOrderInfo = value;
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
    public PastOrderPayment Payment
    {
      get
      {
        return this.payment;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.payment = value;
      }
    }

    /// <summary>
    /// Restores the values in the same order they are written. StornoOrderInfo is the first guarded
    /// value, so a null there stops reading before Cashier. Payment is the last value, so a null
    /// payment fails only after everything else has been read.
    /// </summary>
    protected StornedPastOrderInfo(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.PastOrderInfo = (OrderIdAndNum) info.GetValue("PastOrderInfo", typeof (OrderIdAndNum));
      this.StornoOrderInfo = (OrderIdAndNum) info.GetValue("StornoOrderInfo", typeof (OrderIdAndNum));
      this.Cashier = (IUser) info.GetValue("Cashier", typeof (IUser));
      this.CashRegister = (ICashRegisterInfo) info.GetValue("CashRegister", typeof (ICashRegisterInfo));
      this.RestaurantSection = (IRestaurantSection) info.GetValue("RestaurantSection", typeof (IRestaurantSection));
      this.OrderType = (IOrderType) info.GetValue("OrderType", typeof (IOrderType));
      // Each PastOrderItem in the list is rebuilt by its own constructor. A null Product inside
      // any line therefore makes this whole object fail to deserialize.
      this.Items = (IList<PastOrderItem>) info.GetValue("Items", typeof (IList<PastOrderItem>));
      this.Payment = (PastOrderPayment) info.GetValue("Payment", typeof (PastOrderPayment));
    }

    /// <summary>
    /// Writes the eight values under the names the constructor reads. Adding a property means
    /// adding a key here and a matching GetValue there, and streams written without that key will
    /// then fail with SerializationException.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("PastOrderInfo", this.PastOrderInfo);
      info.AddValue("StornoOrderInfo", this.StornoOrderInfo);
      info.AddValue("Cashier", this.Cashier);
      info.AddValue("CashRegister", this.CashRegister);
      info.AddValue("RestaurantSection", this.RestaurantSection);
      info.AddValue("OrderType", this.OrderType);
      info.AddValue("Items", this.Items);
      info.AddValue("Payment", this.Payment);
    }
  }
}
