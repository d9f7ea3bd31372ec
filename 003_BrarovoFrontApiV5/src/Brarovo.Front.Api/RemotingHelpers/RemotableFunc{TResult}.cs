using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.RemotingHelpers;

namespace Brarovo.Front.Api.RemotingHelpers
{
	/// <summary>
	/// Предоставляет возможность передачи делегата <see cref="Func{TResult}" /> между доменами приложения.
	/// </summary>
	/// <typeparam name="TResult">
	/// Тип результата.
	/// </typeparam>
	[PublicAPI]
	internal sealed class RemotableFunc<TResult> : DisconnectableMarshalByRefObject
	{
		/// <summary>
		/// Возможность неявного приведения обёртки к типу <see cref="Func{TResult}" />
		/// </summary>
		/// <param name="wrapper">
		/// Обёртка.
		/// </param>
		public static implicit operator Func<TResult>([NotNull] RemotableFunc<TResult> wrapper) => wrapper.Invoke;

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		/// <param name="func">
		/// Передаваемый делегат.
		/// </param>
		[PublicAPI]
		public RemotableFunc([NotNull] Func<TResult> func)
		{
			// A null func is rejected here, so Invoke always has a delegate to call.
			if (func == null)
				throw new ArgumentNullException(nameof(func));

			this.func = func;
		}

		/// <summary>
		/// Вызывает передаваемый делегат.
		/// </summary>
		/// <returns>
		/// Результат делегата.
		/// </returns>
		[PublicAPI]
		public TResult Invoke() => func();

		/// <summary>
		/// Executes in the creating domain. The TResult it returns crosses back to the caller under
		/// the usual remoting rules.
		/// </summary>
		private readonly Func<TResult> func;
	}
}
