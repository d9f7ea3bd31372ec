/*
 * Immutable event data for a change to one custom-data entry: the key, its value and the kind of
 * change as an EntityEventType. The constructor rejects a null key or value, so neither property
 * is ever null.
 */
using System;

using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api.Data.Common
{
    [Serializable]
    [PublicAPI]
    public sealed class CustomDataChangedEventArgs
    {
        [PublicAPI]
        [NotNull]
        public string Key { get; }

        [PublicAPI]
        [NotNull]
        public string Value { get; }

        [PublicAPI]
        public EntityEventType EventType { get; }

        public CustomDataChangedEventArgs([NotNull] string key, [NotNull] string value, EntityEventType eventType)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));
            Key = key;
            Value = value;
            EventType = eventType;
        }
    }
}
