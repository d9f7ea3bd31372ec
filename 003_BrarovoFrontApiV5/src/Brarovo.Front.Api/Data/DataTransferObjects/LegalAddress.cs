/*
 * Holds the six parts of a legal address as plain strings with no validation, and serializes them
 * by name through ISerializable. GetObjectData and the protected constructor use the same six
 * keys, and both must change together when a part is added or renamed.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Brarovo.Front.Api.Data.DataTransferObjects
{
	[Serializable]
    public class LegalAddress : ISerializable
	{
		private string zipCode;
		private string country;
		private string city;
		private string street;
		private string house;
		private string building;

    public LegalAddress()
    {
    }

    public string ZipCode
    {
      get
      {
        return this.zipCode;
      }
      set
      {
        this.zipCode = value;
      }
    }

    public string Country
    {
      get
      {
        return this.country;
      }
      set
      {
        this.country = value;
      }
    }

    public string City
    {
      get
      {
        return this.city;
      }
      set
      {
        this.city = value;
      }
    }

    public string Street
    {
      get
      {
        return this.street;
      }
      set
      {
        this.street = value;
      }
    }

    public string House
    {
      get
      {
        return this.house;
      }
      set
      {
        this.house = value;
      }
    }

    public string Building
    {
      get
      {
        return this.building;
      }
      set
      {
        this.building = value;
      }
    }

    /// <summary>
    /// Restores each part through its setter. The setters accept anything, so a part written as
    /// null comes back as null; only a missing key fails, with GetValue throwing
    /// SerializationException.
    /// </summary>
    protected LegalAddress(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException(nameof (info));
      this.ZipCode = (string) info.GetValue("ZipCode", typeof (string));
      this.Country = (string) info.GetValue("Country", typeof (string));
      this.City = (string) info.GetValue("City", typeof (string));
      this.Street = (string) info.GetValue("Street", typeof (string));
      this.House = (string) info.GetValue("House", typeof (string));
      this.Building = (string) info.GetValue("Building", typeof (string));
    }

    /// <summary>
    /// Writes the six parts under the keys the constructor expects. Extra keys written by an
    /// overriding subclass do not disturb this class, because its constructor only asks for these
    /// six.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("ZipCode", this.ZipCode);
      info.AddValue("Country", this.Country);
      info.AddValue("City", this.City);
      info.AddValue("Street", this.Street);
      info.AddValue("House", this.House);
      info.AddValue("Building", this.Building);
    }
  }
}
