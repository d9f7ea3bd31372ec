/*
 * Turns a kitchen order item into a pipe-separated string of its id, amount, product id, deleted
 * flag and each modifier's id, amount and deleted flag. Any change to one of these fields gives a
 * different string, so two strings can be compared to detect an item change.
 */
using System.Linq;
using System.Text;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services {

    #region Class HashService
    /// <summary>
    /// Сервис расчета хэша позиции кухонного заказа.
    /// </summary>
    public class HashService : IHashService {
        public string GetItemHash(IKitchenOrderProductItem productItem) {
            var sb = new StringBuilder();
            sb.Append(productItem.Id);
            sb.Append('|');
            sb.Append(productItem.Amount);
            sb.Append('|');
            sb.Append(productItem.Product.Id);
            sb.Append('|');
            sb.Append(productItem.Deleted);

            // Sorting modifiers by id makes the string independent of collection order. For
            // example, modifiers B then A give the same text as A then B: "…|A:1:False|B:2:False".
            foreach (var modifier in productItem.Modifiers.OrderBy(m => m.Id)) {
                sb.Append('|');
                sb.Append(modifier.Id);
                sb.Append(':');
                sb.Append(modifier.Amount);
                sb.Append(':');
                sb.Append(modifier.Deleted);
            }

            return sb.ToString();
        }
    }
    #endregion
}
