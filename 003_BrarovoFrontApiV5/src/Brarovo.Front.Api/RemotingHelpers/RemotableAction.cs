using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.RemotingHelpers;
using System;

namespace Brarovo.Front.Api.RemotingHelpers
{
	/// <summary>
	/// Предоставляет возможность передачи делегата <see cref="Action{T}" /> между доменами приложения.
	/// </summary>
	internal sealed class RemotableAction<T> : DisconnectableMarshalByRefObject
	{
		/// <summary>
		/// Возможность неявного приведения обёртки к типу <see cref="Action{T}" />
		/// </summary>
		/// <param name="wrapper">
		/// Обёртка.
		/// </param>
		public static implicit operator Action<T>([NotNull] RemotableAction<T> wrapper) => wrapper.Invoke;

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		/// <param name="action">
		/// Передаваемый делегат.
		/// </param>
		public RemotableAction([NotNull] Action<T> action)
		{
			// A null action is rejected up front, so Invoke never fails later on a missing
			// delegate in the other domain.
			if (action == null)
				throw new ArgumentNullException(nameof(action));

			this.action = action;
		}

		/// <summary>
		/// Вызывает передаваемый делегат.
		/// </summary>
		/// <param name="arg">
		/// Параметр делегата.
		/// </param>
		public void Invoke(T arg) => action(arg);

		/// <summary>
		/// Runs in the domain that created the wrapper; remote callers reach it only through Invoke
		/// on the proxy.
		/// </summary>
		private readonly Action<T> action;
	}
}
