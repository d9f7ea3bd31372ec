using System;

using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api.Data.Common
{
    /// <summary>
    /// Аргументы события, генерируемого всякий раз, когда создается или изменяется или удаляется сущность
    /// в одном из <see cref="IOperationService">IOperationService</see> или <see cref="IDataExchangeService">IDataExchangeService</see>.
    /// </summary>
    /// <typeparam name="T">Тип сущности</typeparam>
    [Serializable]
    public struct EntityChangedEventArgs<T> where T : class, IEntity
    {
        /// <summary>
        /// This is a struct, so default(EntityChangedEventArgs&lt;T&gt;) skips this constructor and
        /// carries a null Entity despite the NotNull annotation.
        /// </summary>
        public EntityChangedEventArgs([NotNull] T entity, EntityEventType eventType)
        {
            // Only constructed instances are guaranteed a non-null entity.
            if (entity == null) throw new ArgumentNullException(nameof(entity));
            Entity = entity;
            EventType = eventType;
        }

        /// <summary>
        /// Сущность.
        /// </summary>
        [PublicAPI]
        [NotNull]
        public T Entity { get; }

        /// <summary>
        /// Тип события.
        /// </summary>
        [PublicAPI]
        public EntityEventType EventType { get; }
    }
}
