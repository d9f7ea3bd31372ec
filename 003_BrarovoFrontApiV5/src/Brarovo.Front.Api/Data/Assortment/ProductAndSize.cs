using System;
using System.Runtime.Serialization;

using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Assortment
{
	/// <summary>
	/// Represents a combination of a product with one particular size of it.
	/// </summary>
	[Serializable]
	public sealed class ProductAndSize : ISerializable, IEquatable<ProductAndSize>
	{
		/// <summary>
		/// Model-maker constructor.
		/// </summary>
		public ProductAndSize() { }

		/// <summary>
		/// Parametric constructor.
		/// </summary>
		public ProductAndSize(IProduct product, IProductSize productSize)
		{
			// Only the product is required; the size may be null, for example for a dish that has
			// no size.
			Product = product ?? throw new ArgumentNullException(nameof(product));
			// PDF-24960: Для блюда без размера можно получить ProductSize == null.
			ProductSize = productSize;
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		private ProductAndSize(SerializationInfo info, StreamingContext context)
		{
			// These keys must match the names written in GetObjectData, or deserialization fails
			// to find the values.
			Product = (IProduct)info.GetValue("Product", typeof(IProduct));
			ProductSize = (IProductSize)info.GetValue("ProductSize", typeof(IProductSize));
		}

		/// <summary>
		/// Product instance.
		/// </summary>
		public IProduct Product { get; set; }

		/// <summary>
		/// Product size instance.
		/// </summary>
		[CanBeNull]
		public IProductSize ProductSize { get; set; }

		#region ISerializable Members

		/// <summary>
		/// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null) throw new ArgumentNullException(nameof(info));
			info.AddValue("Product", Product);
			info.AddValue("ProductSize", ProductSize);
		}

		#endregion

		#region IEquatable Members

		/// <summary>
		/// Two instances are equal when both Product and ProductSize are equal through
		/// object.Equals. Two null sizes count as equal.
		/// </summary>
		public bool Equals(ProductAndSize other)
		{
			if (other == null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return Equals(Product, other.Product) && Equals(ProductSize, other.ProductSize);
		}

		#endregion

		#region Overrides of Object

		public override bool Equals(object obj)
		{
			// A non-ProductAndSize argument becomes null through "as", so it compares unequal.
			return ReferenceEquals(this, obj) || Equals(obj as ProductAndSize);
		}

		public override int GetHashCode()
		{
			// Null members contribute 0. For example, a product hash of 2 with a null size gives 2
			// * 397 = 794. Both properties are settable, so changing either while the instance is
			// a key in a hash-based collection makes it unfindable.
			return ((Product != null ? Product.GetHashCode() : 0) * 397) ^ (ProductSize != null ? ProductSize.GetHashCode() : 0);
		}

		#endregion
	}
}
