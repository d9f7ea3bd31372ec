/*
 * Argument checks that throw on invalid input and otherwise return without doing anything.
 * CallerArgumentExpression fills name with the caller's argument text, so the error messages name
 * the checked expression. The string and phone checks share the null and blank rules in
 * ValidateStringIsNullOrWhiteSpace and then add a length or digit test. The numeric checks test an
 * inclusive range.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Brarovo.Front.Api
{
	internal static class ValidationExtensions
	{
		internal static void ValidateString(this string value, int maxLength, bool allowNull = true, bool allowEmptyOrWhiteSpace = true, [CallerArgumentExpression("value")] string name = null)
		{
			ValidateStringIsNullOrWhiteSpace(value, allowNull, allowEmptyOrWhiteSpace, name);
			// An allowed null skips the length test, but an allowed empty or blank string is still
			// length-checked.
			if (value != null && value.Length > maxLength)
				throw new ArgumentOutOfRangeException(name, $"Parameter {name} is {value.Length} characters long, no more than {maxLength} characters is allowed.");
		}

		private static void ValidateStringIsNullOrWhiteSpace(string value, bool allowNull, bool allowEmptyOrWhiteSpace, string name)
		{
			if (!allowNull && value == null)
				throw new ArgumentNullException(name, "Parameter " + name + " cannot be null.");
			// An allowed null returns here, and a disallowed null has already thrown, so past this
			// point value is non-null.
			if (allowNull && value == null)
				return;
			if (!allowEmptyOrWhiteSpace && string.IsNullOrWhiteSpace(value))
				throw new ArgumentException("Parameter " + name + " cannot be empty or contain whitespaces only.", name);
		}

		internal static void ValidatePhone(this string phone, bool allowNull = true, bool allowEmptyOrWhiteSpace = true, [CallerArgumentExpression("phone")] string name = null)
		{
			ValidateStringIsNullOrWhiteSpace(phone, allowNull, allowEmptyOrWhiteSpace, name);
			// A blank phone that passed the shared check, because allowEmptyOrWhiteSpace was true,
			// is accepted without the digit test.
			if (phone == null || string.IsNullOrWhiteSpace(phone))
				return;

			const int maxPhoneLength = 15;
			// Only one leading plus is dropped before counting. "+79991234567" leaves 11 digits
			// and passes, while 16 remaining characters throw as out of range. char.IsDigit also
			// accepts non-ASCII decimal digits.
			var charsArray = phone.Skip(phone.StartsWith("+") ? 1 : 0).ToArray();
			if (charsArray.Length > maxPhoneLength)
				throw new ArgumentOutOfRangeException(name, $"Parameter {name} is {charsArray.Length} characters long, no more than {maxPhoneLength} characters is allowed.");
			if (!charsArray.All(char.IsDigit))
				throw new ArgumentException($"Paramter phone has value '{phone}', can start with '+' and only contain digits.", name);
		}

		internal static void ValidateInt(this int value, int minValue, int maxValue, [CallerArgumentExpression("value")] string name = null)
		{
			// Both bounds are inclusive: with the range [1, 10], the values 1 and 10 pass while 0
			// and 11 throw. The decimal and double checks below follow the same rule.
			if (value < minValue || value > maxValue)
				throw new ArgumentOutOfRangeException(name, $"Parameter {name} has value {value}, should be within the range [{minValue}, {maxValue}].");
		}

		internal static void ValidateDecimal(this decimal value, decimal minValue, decimal maxValue, [CallerArgumentExpression("value")] string name = null)
		{
			if (value < minValue || value > maxValue)
				throw new ArgumentOutOfRangeException(name, $"Parameter {name} has value {value}, should be within the range [{minValue}, {maxValue}].");
		}

		internal static void ValidateDouble(this double value, double minValue, double maxValue, [CallerArgumentExpression("value")] string name = null)
		{
			if (value < minValue || value > maxValue)
				throw new ArgumentOutOfRangeException(name, $"Parameter {name} has value {value}, should be within the range [{minValue}, {maxValue}].");
		}
	}
}
