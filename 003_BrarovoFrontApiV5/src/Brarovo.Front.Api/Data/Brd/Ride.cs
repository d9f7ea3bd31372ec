using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Common;

namespace Brarovo.Front.Api.Data.Brd {
	/// <summary>
	/// Накатка доставки
	/// </summary>
	[Serializable]
	[PublicAPI]
	public sealed class Ride : IVersionedEntity, ISerializable {
		/// <summary>
		/// Уникальный идентификатор доставки
		/// </summary>
		public Guid Id { get; }

		/// <summary>
		/// Уникальный идентификатор внешнего курьера
		/// </summary>
		public Guid EcsId { get; set; }

		/// <summary>
		/// Уникальный идентификатор заказа
		/// </summary>
		public Guid OrderId { get; set; }

		/// <summary>
		/// Идентификатор доставки во внешней системе
		/// </summary>
		[CanBeNull]
		public string ExternalId { get; set; }

		/// <summary>
		/// Статус
		/// </summary>
		public RideStatus Status { get; set; }

		/// <summary>
		/// Подробности (например, по какой причине происходит изменение статуса)
		/// </summary>
		[CanBeNull]
		public string StatusDetails { get; set; }

		/// <summary>
		/// Номер ревизии последнего изменения
		/// </summary>
		public int Revision { get; set; }

		/// <summary>
		/// Конструктор доставки
		/// </summary>
		public Ride() {
		}

		/// <summary>
		/// Конструктор доставки
		/// </summary>
		/// <param name="id">Уникальный идентификатор доставки</param>
		public Ride(Guid id) {
			Id = id;
		}

		/// <summary>
		/// Called by the formatter on deserialization. It reads the keys that GetObjectData writes,
		/// so both lists must change together, and a missing key makes GetValue throw
		/// SerializationException.
		/// </summary>
		private Ride(SerializationInfo info, StreamingContext context) {
			if (info == null)
				throw new ArgumentNullException(nameof(info));
			// Id has no setter, so this constructor and Ride(Guid) are the only places it gets a
			// value.
			Id = (Guid) info.GetValue(nameof(Id), typeof(Guid));
			EcsId = (Guid) info.GetValue(nameof(EcsId), typeof(Guid));
			OrderId = (Guid) info.GetValue(nameof(OrderId), typeof(Guid));
			ExternalId = (string) info.GetValue(nameof(ExternalId), typeof(string));
			Status = (RideStatus) info.GetValue(nameof(Status), typeof(RideStatus));
			StatusDetails = (string) info.GetValue(nameof(StatusDetails), typeof(string));
			Revision = (int) info.GetValue(nameof(Revision), typeof(int));
		}

		/// <summary>
		/// Вызывается, когда происходит сериализация объекта
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null)
				throw new ArgumentNullException(nameof(info));
			// Keys come from nameof, so renaming a property changes its key, and data stored under
			// the old name can no longer be read back.
			info.AddValue(nameof(Id), Id);
			info.AddValue(nameof(EcsId), EcsId);
			info.AddValue(nameof(OrderId), OrderId);
			info.AddValue(nameof(ExternalId), ExternalId);
			info.AddValue(nameof(Status), Status);
			info.AddValue(nameof(StatusDetails), StatusDetails);
			info.AddValue(nameof(Revision), Revision);
		}
	}
}
