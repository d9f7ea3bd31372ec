/*
 * Immutable string value paired with a public flag, validated once in the constructor.
 */
using System;

using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Common
{
    [Serializable]
    [PublicAPI]
    public sealed class ExternalDataItem
    {
        public ExternalDataItem([NotNull] string value, bool isPublic)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            // A value of exactly 32000 characters is accepted, while 32001 throws; an empty string
            // passes.
            if (value.Length > 32000)
                throw new ArgumentOutOfRangeException(nameof(value), $"value is too long. Max length is {32000}");

            Value = value;
            IsPublic = isPublic;
        }

        public string Value { get; }

        public bool IsPublic { get; }
    }
}
