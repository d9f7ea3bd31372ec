using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.RemotingHelpers;

namespace Brarovo.Front.Api.RemotingHelpers
{
	/// <summary>
	/// Предоставляет возможность передачи делегата <see cref="Func{T,TResult}" /> между доменами приложения.
	/// </summary>
	/// <typeparam name="T">
	/// Тип аргумента.
	/// </typeparam>
	/// <typeparam name="TResult">
	/// Тип результата.
	/// </typeparam>
	[PublicAPI]
	internal sealed class RemotableFunc<T, TResult> : DisconnectableMarshalByRefObject
	{
		/// <summary>
		/// Возможность неявного приведения обёртки к типу <see cref="Func{T,TResult}" />
		/// </summary>
		/// <param name="wrapper">
		/// Обёртка.
		/// </param>
		public static implicit operator Func<T, TResult>([NotNull] RemotableFunc<T, TResult> wrapper) => wrapper.Invoke;

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		/// <param name="func">
		/// Передаваемый делегат.
		/// </param>
		[PublicAPI]
		public RemotableFunc([NotNull] Func<T, TResult> func)
		{
			// A null func is rejected here, so every wrapper, and every delegate converted from
			// it, has a target to call.
			if (func == null)
				throw new ArgumentNullException(nameof(func));

			this.func = func;
		}

		/// <summary>
		/// Вызывает передаваемый делегат.
		/// </summary>
		/// <param name="arg">
		/// Параметр делегата.
		/// </param>
		/// <returns>
		/// Результат делегата.
		/// </returns>
		[PublicAPI]
		public TResult Invoke(T arg) => func(arg);

		/// <summary>
		/// Runs in the domain that created the wrapper. The result returns through the proxy, so
		/// TResult must be serializable or itself a MarshalByRefObject.
		/// </summary>
		private readonly Func<T, TResult> func;
	}
}
