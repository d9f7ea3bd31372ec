using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Kitchen
{
  /// <summary>
  /// Комментарий к позиции в заказе для прогрузки информации о зале ожидания на КДС
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class KitchenOrderItemCommentDto
  {
    /// <summary>
    /// An immutable item comment. It has no setters and no parameterless constructor, so both
    /// values come from the constructor.
    /// </summary>
    [NotNull]
    public string Comment { get; }

    /// <summary>
    /// The text is kept even when the comment is marked for deletion.
    /// </summary>
    public bool Deleted { get; }

    /// <summary>
    /// Комментарий к позиции в заказе
    /// </summary>
    /// <param name="comment">Текст комментария</param>
    /// <param name="deleted">Пометка на удаление</param>
    public KitchenOrderItemCommentDto([NotNull] string comment, bool deleted)
    {
      // Null text throws ArgumentNullException. An empty string is accepted.
      if (comment == null)
        throw new ArgumentNullException(nameof(comment));
      Comment = comment;
      Deleted = deleted;
    }
  }
}
