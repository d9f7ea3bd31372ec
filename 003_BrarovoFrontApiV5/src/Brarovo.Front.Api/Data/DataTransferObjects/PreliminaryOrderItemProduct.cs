/*
 * Holds one product line with a product, a decimal quantity, an optional size and a list of
 * PreliminaryOrderItemModifier objects, and serializes them by name through ISerializable. Dish
 * and Modifiers are guarded against null by their setters, while ProductSize may be null and
 * round-trips as null.
 */
#define JETBRAINS_ANNOTATIONS
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.DataTransferObjects
{
	[Serializable]
	public class PreliminaryOrderItemProduct : ISerializable
	{
		private IProduct dish;
		/// <summary>
		/// Decimal, so fractional quantities are kept. The count on PreliminaryOrderItemModifier is
		/// an int, even though both are written under the key Amount.
		/// </summary>
		private decimal amount;
		private IProductSize productSize;
		/// <summary>
		/// Null after the default constructor until it is assigned. A line with no modifiers must
		/// be given an empty list, because the setter rejects null.
		/// </summary>
		private IReadOnlyList<PreliminaryOrderItemModifier> modifiers;

    public PreliminaryOrderItemProduct()
    {
    }

    [NotNull]
    public IProduct Dish
    {
      get
      {
        return this.dish;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.dish = value;
      }
    }

    public decimal Amount
    {
      get
      {
        return this.amount;
      }
      set
      {
        this.amount = value;
      }
    }

    [CanBeNull]
    public IProductSize ProductSize
    {
      get
      {
        return this.productSize;
      }
      set
      {
        this.productSize = value;
      }
    }

    [NotNull]
    public IReadOnlyList<PreliminaryOrderItemModifier> Modifiers
    {
      get
      {
        return this.modifiers;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.modifiers = value;
      }
    }

    /// <summary>
    /// Restores the modifier list as one object under the Modifiers key. Each modifier inside it is
    /// rebuilt by its own protected constructor, so a null Dish in any modifier makes the whole
    /// line fail to deserialize.
    /// </summary>
    protected PreliminaryOrderItemProduct(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.Dish = (IProduct) info.GetValue("Dish", typeof (IProduct));
      this.Amount = (decimal) info.GetValue("Amount", typeof (decimal));
      this.ProductSize = (IProductSize) info.GetValue("ProductSize", typeof (IProductSize));
      this.Modifiers = (IReadOnlyList<PreliminaryOrderItemModifier>) info.GetValue("Modifiers", typeof (IReadOnlyList<PreliminaryOrderItemModifier>));
    }

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Dish", this.Dish);
      info.AddValue("Amount", this.Amount);
      info.AddValue("ProductSize", this.ProductSize);
      info.AddValue("Modifiers", this.Modifiers);
    }
  }
}
