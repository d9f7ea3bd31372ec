/*
 * Holds one line of a past order: a product with an optional size, a main-dish flag, price,
 * quantity, sums before and after discounts, VAT rate and amount, and an optional FoodValue. All
 * ten values are serialized by name through ISerializable. Only Product is guarded against null,
 * and every money value is stored exactly as given, with no recalculation between them.
 */
#define JETBRAINS_ANNOTATIONS
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.DataTransferObjects;

namespace Brarovo.Front.Api.Data.Orders
{
	[Serializable]
	public class PastOrderItem : ISerializable
	{
		private IProduct product;
		private IProductSize productSize;
		private bool isMainDish;
		/// <summary>
		/// The money fields are independent, because no setter derives one from another. For
		/// example, with Price 100 and Amount 2, changing Amount to 3 leaves SumWithoutDiscounts at
		/// whatever it was, such as 200. A caller changing one value must keep the others
		/// consistent itself.
		/// </summary>
		private decimal price;
		private decimal amount;
		private decimal sumWithoutDiscounts;
		private decimal sumWithDiscounts;
		private decimal vatRate;
		private decimal vatSum;
		/// <summary>
		/// An optional reference that may be null. A null is written as null and read back as null.
		/// </summary>
		private FoodValue foodValue;

    public PastOrderItem()
    {
    }

    [NotNull]
    public IProduct Product
    {
      get
      {
        return this.product;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this.product = value;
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

    public bool IsMainDish
    {
      get
      {
        return this.isMainDish;
      }
      set
      {
        this.isMainDish = value;
      }
    }

    public decimal Price
    {
      get
      {
        return this.price;
      }
      set
      {
        this.price = value;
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

    public decimal SumWithoutDiscounts
    {
      get
      {
        return this.sumWithoutDiscounts;
      }
      set
      {
        this.sumWithoutDiscounts = value;
      }
    }

    public decimal SumWithDiscounts
    {
      get
      {
        return this.sumWithDiscounts;
      }
      set
      {
        this.sumWithDiscounts = value;
      }
    }

    public decimal VatRate
    {
      get
      {
        return this.vatRate;
      }
      set
      {
        this.vatRate = value;
      }
    }

    public decimal VatSum
    {
      get
      {
        return this.vatSum;
      }
      set
      {
        this.vatSum = value;
      }
    }

    [CanBeNull]
    public FoodValue FoodValue
    {
      get
      {
        return this.foodValue;
      }
      set
      {
        this.foodValue = value;
      }
    }

    /// <summary>
    /// Restores Product first, so a null product aborts reading before any other value is read. The
    /// decimal values are read back as the exact decimals that were written.
    /// </summary>
    protected PastOrderItem(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.Product = (IProduct) info.GetValue("Product", typeof (IProduct));
      this.ProductSize = (IProductSize) info.GetValue("ProductSize", typeof (IProductSize));
      this.IsMainDish = (bool) info.GetValue("IsMainDish", typeof (bool));
      this.Price = (decimal) info.GetValue("Price", typeof (decimal));
      this.Amount = (decimal) info.GetValue("Amount", typeof (decimal));
      this.SumWithoutDiscounts = (decimal) info.GetValue("SumWithoutDiscounts", typeof (decimal));
      this.SumWithDiscounts = (decimal) info.GetValue("SumWithDiscounts", typeof (decimal));
      this.VatRate = (decimal) info.GetValue("VatRate", typeof (decimal));
      this.VatSum = (decimal) info.GetValue("VatSum", typeof (decimal));
      // A null written by GetObjectData comes back from GetValue as null, and the reference cast
      // passes it through unchanged.
      this.FoodValue = (FoodValue) info.GetValue("FoodValue", typeof(FoodValue));
    }

    /// <summary>
    /// Writes the ten values under the keys the constructor reads. A line made with the default
    /// constructor still has a null Product, which is written here without complaint and only fails
    /// when the stream is read back.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Product", this.Product);
      info.AddValue("ProductSize", this.ProductSize);
      info.AddValue("IsMainDish", this.IsMainDish);
      info.AddValue("Price", this.Price);
      info.AddValue("Amount", this.Amount);
      info.AddValue("SumWithoutDiscounts", this.SumWithoutDiscounts);
      info.AddValue("SumWithDiscounts", this.SumWithDiscounts);
      info.AddValue("VatRate", this.VatRate);
      info.AddValue("VatSum", this.VatSum);
      info.AddValue("FoodValue", this.FoodValue);
    }
  }
}
