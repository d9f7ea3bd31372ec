using System;
using System.Collections.Generic;

using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Common
{
    /// <summary>
    /// Набор изменившихся сущностей.
    /// </summary>
    [Serializable]
    public sealed class ChangedEntities<T>
        where T : class, IVersionedEntity
    {
        /// <summary>
        /// An empty collection is accepted. RevisionTo is stored as given, with no check against
        /// the entities' revisions.
        /// </summary>
        public ChangedEntities([NotNull] IReadOnlyCollection<ChangedEntity<T>> entities, int revisionTo)
        {
            // The non-null rule is enforced only here, because Entities is a public writable
            // field.
            if (entities == null) throw new ArgumentNullException(nameof(entities));
            Entities = entities;
            RevisionTo = revisionTo;
        }

        /// <summary>
        /// Множество изменившихся сущностей.
        /// </summary>
        [PublicAPI]
        [NotNull]
        public IReadOnlyCollection<ChangedEntity<T>> Entities;

        /// <summary>
        /// Версия до которой актуален список изменившихся сущностей.
        /// </summary>
        [PublicAPI]
        public int RevisionTo;
    }
}
