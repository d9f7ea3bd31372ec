/*
 * Holds the details of one alcohol-marking product as a mutable object with public get/set
 * properties and no validation, and makes it serializable through ISerializable. GetObjectData
 * writes each property under a string key, and the protected constructor reads the same keys back
 * in the same order. The two lists must stay in step: a value written under one name and read
 * under another fails when the object is deserialized.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Brarovo.Front.Api.Data.DataTransferObjects
{
	/// <summary>
	/// Both parts are needed. The attribute marks the type for formatters, and the interface makes
	/// them call GetObjectData and the protected constructor instead of copying the private fields
	/// themselves.
	/// </summary>
	[Serializable]
	public class AlcoholMarkingProduct : ISerializable
	{
		private Guid rawProductId;
		private string rawProductSku;
		private string productType;
		private string nameOnTap;
		private Guid saleItemId;
		/// <summary>
		/// Null here means no size is given. It survives a round trip because AddValue stores the
		/// boxed null and GetValue with typeof(Guid?) hands it back as a null Guid?.
		/// </summary>
		private Guid? saleItemSizeId;
		private decimal litresInPortion;
		/// <summary>
		/// Nullable like the size id, so a missing value is written and read back as null. A
		/// present value is stored as a plain long with no conversion in either direction.
		/// </summary>
		private long? expirationDate;
		private string comment;

    public AlcoholMarkingProduct()
    {
    }

    public Guid RawProductId
    {
      get
      {
        return this.rawProductId;
      }
      set
      {
        this.rawProductId = value;
      }
    }

    public string RawProductSku
    {
      get
      {
        return this.rawProductSku;
      }
      set
      {
        this.rawProductSku = value;
      }
    }

    public string ProductType
    {
      get
      {
        return this.productType;
      }
      set
      {
        this.productType = value;
      }
    }

    public string NameOnTap
    {
      get
      {
        return this.nameOnTap;
      }
      set
      {
        this.nameOnTap = value;
      }
    }

    public Guid SaleItemId
    {
      get
      {
        return this.saleItemId;
      }
      set
      {
        this.saleItemId = value;
      }
    }

    public Guid? SaleItemSizeId
    {
      get
      {
        return this.saleItemSizeId;
      }
      set
      {
        this.saleItemSizeId = value;
      }
    }

    public decimal LitresInPortion
    {
      get
      {
        return this.litresInPortion;
      }
      set
      {
        this.litresInPortion = value;
      }
    }

    public long? ExpirationDate
    {
      get
      {
        return this.expirationDate;
      }
      set
      {
        this.expirationDate = value;
      }
    }

    public string Comment
    {
      get
      {
        return this.comment;
      }
      set
      {
        this.comment = value;
      }
    }

    /// <summary>
    /// Reads every value by name and assigns it through the property setter. A key absent from the
    /// stream makes GetValue throw SerializationException, so a stream written without one of these
    /// nine keys cannot be read by this constructor.
    /// </summary>
    protected AlcoholMarkingProduct(SerializationInfo info, StreamingContext context)
    {
      // Rejecting a null info up front gives an ArgumentNullException naming the parameter,
      // instead of a NullReferenceException on the first GetValue.
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.RawProductId = (Guid) info.GetValue("RawProductId", typeof (Guid));
      this.RawProductSku = (string) info.GetValue("RawProductSku", typeof (string));
      this.ProductType = (string) info.GetValue("ProductType", typeof (string));
      this.NameOnTap = (string) info.GetValue("NameOnTap", typeof (string));
      this.SaleItemId = (Guid) info.GetValue("SaleItemId", typeof (Guid));
      this.SaleItemSizeId = (Guid?) info.GetValue("SaleItemSizeId", typeof (Guid?));
      this.LitresInPortion = (decimal) info.GetValue("LitresInPortion", typeof (decimal));
      this.ExpirationDate = (long?) info.GetValue("ExpirationDate", typeof (long?));
      this.Comment = (string) info.GetValue("Comment", typeof (string));
    }

    /// <summary>
    /// The LinkDemand requires the immediate caller to hold the serialization formatter permission.
    /// The method is virtual, so a subclass can add its own keys, but it must call this version to
    /// keep the keys the constructor reads.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("RawProductId", this.RawProductId);
      info.AddValue("RawProductSku", this.RawProductSku);
      info.AddValue("ProductType", this.ProductType);
      info.AddValue("NameOnTap", this.NameOnTap);
      info.AddValue("SaleItemId", this.SaleItemId);
      info.AddValue("SaleItemSizeId", this.SaleItemSizeId);
      info.AddValue("LitresInPortion", this.LitresInPortion);
      info.AddValue("ExpirationDate", this.ExpirationDate);
      info.AddValue("Comment", this.Comment);
    }
  }
}
