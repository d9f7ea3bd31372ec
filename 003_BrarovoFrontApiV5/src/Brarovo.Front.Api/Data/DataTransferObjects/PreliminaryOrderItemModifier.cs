/*
 * Holds a product, an integer count and a child-modifier flag, and serializes the three by name
 * through ISerializable. Only Dish is guarded against null, and only when it is assigned through
 * its setter.
 */
#define JETBRAINS_ANNOTATIONS
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.DataTransferObjects
{
	[Serializable]
	public class PreliminaryOrderItemModifier : ISerializable
	{
		/// <summary>
		/// Stays null after the default constructor until Dish is assigned. That constructor
		/// bypasses the setter's check, so a fresh instance does not yet meet the [NotNull]
		/// promise.
		/// </summary>
		private IProduct dish;
		private int amount;
		private bool isChildModifier;

    public PreliminaryOrderItemModifier()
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

    public int Amount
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

    public bool IsChildModifier
    {
      get
      {
        return this.isChildModifier;
      }
      set
      {
        this.isChildModifier = value;
      }
    }

    /// <summary>
    /// Dish is restored through its setter, so a stream holding a null Dish throws
    /// ArgumentNullException here. In that case Amount and IsChildModifier are never read.
    /// </summary>
    protected PreliminaryOrderItemModifier(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.Dish = (IProduct) info.GetValue("Dish", typeof (IProduct));
      this.Amount = (int) info.GetValue("Amount", typeof (int));
      this.IsChildModifier = (bool) info.GetValue("IsChildModifier", typeof (bool));
    }

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Dish", this.Dish);
      info.AddValue("Amount", this.Amount);
      info.AddValue("IsChildModifier", this.IsChildModifier);
    }
  }
}
