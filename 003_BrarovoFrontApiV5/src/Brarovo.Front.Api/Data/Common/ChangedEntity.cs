using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Common
{
    /// <summary>
    /// Изменившаяся сущность.
    /// </summary>
    [Serializable]
    public struct ChangedEntity<T>
        where T : class, IVersionedEntity
    {
        /// <summary>
        /// Entity may be null, so Id alone identifies the changed entity. A
        /// default(ChangedEntity&lt;T&gt;) has Guid.Empty, a null entity and revision 0.
        /// </summary>
        public ChangedEntity(Guid id, [CanBeNull] T entity, int revision)
        {
            Id = id;
            Entity = entity;
            Revision = revision;
        }

        /// <summary>
        /// Идентификатор сущности.
        /// </summary>
        [PublicAPI]
        public Guid Id { get; }

        /// <summary>
        /// Сущность.
        /// </summary>
        [PublicAPI]
        [CanBeNull]
        public T Entity { get; }

        /// <summary>
        /// Версия в которой произошло изменение объекта.
        /// Данное поле нужно большинству клиентов для вызова уведомления об обновлении/удалении сущности.
        /// </summary>
        [PublicAPI]
        public int Revision { get; }
    }
}
