using System;

namespace Brarovo.Front.Api
{
	/// <summary>
	/// Представляет пустое значение, используемое для явного игнорирования результата процедуры.
	/// </summary>
	[Serializable]
	public struct VoidValue : IEquatable<VoidValue>
	{
		/// <summary>
		/// Значение по умолчанию.
		/// </summary>
		public static VoidValue Default => default;

		/// <summary>
		/// Возвращает значение, показывающее, равен ли данный экземпляр <see cref="VoidValue" /> текущему объекту.
		/// </summary>
		/// <param name="other">
		/// Объект <see cref="VoidValue" />, сравниваемый с текущим объектом.
		/// </param>
		/// <returns>
		/// true, если текущий объект равен параметру <paramref name="other" />; в противном случае — false.
		/// </returns>
		public bool Equals(VoidValue other)
		{
			// The struct has no fields, so any two instances are indistinguishable and always
			// equal.
			return true;
		}

		/// <summary>
		/// Возвращает значение, показывающее, равен ли данный экземпляр <see cref="VoidValue" /> объекту <paramref name="obj" />.
		/// </summary>
		/// <param name="obj">
		/// Объект для сравнения с текущим объектом или значение NULL.
		/// </param>
		/// <returns>
		/// true, если параметр <paramref name="obj" /> — это объект <see cref="VoidValue" />, который равен текущему объекту; в противном случае — false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Any boxed VoidValue is equal; null or a value of any other type is not.
			return obj is VoidValue;
		}

		/// <summary>
		/// Возвращает хэш-код для данного объекта <see cref="VoidValue" />.
		/// </summary>
		/// <returns>
		/// Хэш-код.
		/// </returns>
		public override int GetHashCode()
		{
			// A constant hash matches every instance being equal, so all VoidValue keys land in
			// one bucket.
			return 0;
		}

		/// <summary>
		/// Возвращает значение, показывающее, равны ли два объекта <see cref="VoidValue" />.
		/// </summary>
		/// <param name="first">
		/// Первый объект для сравнения.
		/// </param>
		/// <param name="second">
		/// Второй объект для сравнения.
		/// </param>
		/// <returns>
		/// true, если объекты <paramref name="first" /> и <paramref name="second" /> равны; в противном случае — false.
		/// </returns>
		public static bool operator ==(VoidValue first, VoidValue second)
		{
			// Always true, consistent with Equals.
			return true;
		}

		/// <summary>
		/// Возвращает значение, показывающее, не равны ли два объекта <see cref="VoidValue" />.
		/// </summary>
		/// <param name="first">
		/// Первый объект для сравнения.
		/// </param>
		/// <param name="second">
		/// Второй объект для сравнения.
		/// </param>
		/// <returns>
		/// true, если объекты <paramref name="first" /> и <paramref name="second" /> не равны; в противном случае — false.
		/// </returns>
		public static bool operator !=(VoidValue first, VoidValue second)
		{
			// The exact inverse of ==, so it is always false.
			return false;
		}
	}
}
