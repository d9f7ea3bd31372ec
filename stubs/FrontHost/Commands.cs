// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Host.Entities;

namespace Brarovo.Front.Host
{
    /// <summary>The typed commands, one a line, that change Front's orders and show what the plug-in did.</summary>
    internal sealed class Commands
    {
        public const string Usage =
            "order <number> [originName] | item <orderNumber> <product> <amount> | "
            + "mod <orderNumber> <itemIndex> <product> <amount> [separate] | "
            + "status <orderNumber> <itemIndex>[.<modifierIndex>] <KitchenOrderItemProcessingStatus> | "
            + "delete <orderNumber> <itemIndex>[.<modifierIndex>] | "
            + "pay <orderNumber> [paymentType] | close <orderNumber> | call <operationName> <json> | show <orderNumber> | "
            + "notifications | printed | wait <ms> | quit";

        private readonly FrontStore store;
        private readonly FrontOperations operations;
        private readonly World world;

        public Commands(FrontStore store, FrontOperations operations, World world)
        {
            this.store = store;
            this.operations = operations;
            this.world = world;
        }

        public bool QuitRequested { get; private set; }

        public void Execute(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "order":
                    CreateOrder(Number(words, 1), words.Length > 2 ? words[2] : null);
                    break;
                case "item":
                    AddItem(FindOrder(words), world.FindProduct(Word(words, 2)), Amount(words, 3));
                    break;
                case "mod":
                    AddModifier(FindOrder(words), Number(words, 2), world.FindProduct(Word(words, 3)), Amount(words, 4),
                        words.Length > 5 && words[5] == "separate");
                    break;
                case "status":
                    var status = Enum.Parse<KitchenOrderItemProcessingStatus>(Word(words, 3), true);
                    ChangeItem(FindOrder(words), Word(words, 2), i => i.ProcessingStatus = status, m => m.ProcessingStatus = status);
                    break;
                case "delete":
                    ChangeItem(FindOrder(words), Word(words, 2), i => i.Deleted = true, m => m.Deleted = true);
                    break;
                case "pay":
                    Pay(FindOrder(words), words.Length > 2 ? words[2] : null);
                    break;
                case "close":
                    store.ChangeOrder(FindOrder(words).Id, o => o.Status = OrderStatus.Closed);
                    break;
                case "call":
                    Call(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "show":
                    Show(FindOrder(words));
                    break;
                case "notifications":
                    foreach (var (name, data) in operations.GetNotificationsSent())
                    {
                        Console.WriteLine($"  {name}: {data}");
                    }

                    break;
                case "printed":
                    foreach (var (printer, markup) in operations.GetPrinted())
                    {
                        Console.WriteLine($"  on {printer}:{Environment.NewLine}{markup}");
                    }

                    break;
                case "wait":
                    Thread.Sleep(Number(words, 1));
                    break;
                case "quit":
                    QuitRequested = true;
                    break;
                default:
                    throw new ArgumentException("Unknown command. Commands: " + Usage);
            }
        }

        private void CreateOrder(int number, string originName)
        {
            if (store.TryGetOrderByNumber(number) != null)
            {
                throw new ArgumentException($"Order {number} exists already.");
            }

            var order = new Order { Id = Guid.NewGuid(), Revision = 1, Number = number, Status = OrderStatus.New, OrderType = world.OrderTypes[0] };
            var kitchenOrder = new KitchenOrder
            {
                Id = Guid.NewGuid(),
                Revision = 1,
                BaseOrderId = order.Id,
                Number = number,
                OriginName = originName,
                OrderType = order.OrderType,
                ProcessingStatus = KitchenOrderProcessingStatus.Idle
            };
            store.Add(order, kitchenOrder);
            Console.WriteLine($"  order {order.Id}, kitchen order {kitchenOrder.Id}");
        }

        private void AddItem(Order order, Product product, decimal amount)
        {
            var item = new KitchenOrderProductItem
            {
                Id = Guid.NewGuid(),
                BaseOrderItemId = Guid.NewGuid(),
                Kitchen = product.Kitchen,
                ProcessingStatus = KitchenOrderItemProcessingStatus.Idle,
                Amount = amount,
                Product = product
            };
            store.ChangeOrder(order.Id, o => o.ResultSum += product.Price * amount);
            var kitchenOrder = store.ChangeKitchenOrder(FindKitchenOrder(order).Id, k => k.Items.Add(item));
            Console.WriteLine($"  item {kitchenOrder.Items.Count}: {product.Name} x{amount} at {product.Kitchen.Name}");
        }

        private void AddModifier(Order order, int itemIndex, Product product, decimal amount, bool separate)
        {
            Item(FindKitchenOrder(order), itemIndex);
            store.ChangeOrder(order.Id, o => o.ResultSum += product.Price * amount);
            store.ChangeKitchenOrder(FindKitchenOrder(order).Id, k =>
            {
                var item = Item(k, itemIndex);
                item.Modifiers.Add(new KitchenOrderModifierItem
                {
                    Id = Guid.NewGuid(),
                    Amount = amount,
                    IsSeparate = separate,
                    Kitchen = item.Kitchen,
                    ProcessingStatus = item.ProcessingStatus,
                    Product = product
                });
            });
        }

        private void ChangeItem(Order order, string index, Action<KitchenOrderProductItem> changeItem,
            Action<KitchenOrderModifierItem> changeModifier)
        {
            var indexes = index.Split('.').Select(int.Parse).ToArray();
            store.ChangeKitchenOrder(FindKitchenOrder(order).Id, k =>
            {
                var item = Item(k, indexes[0]);
                if (indexes.Length == 1)
                {
                    changeItem(item);
                }
                else if (indexes[1] >= 1 && indexes[1] <= item.Modifiers.Count)
                {
                    changeModifier(item.Modifiers[indexes[1] - 1]);
                }
                else
                {
                    throw new ArgumentException($"Item {indexes[0]} has no modifier {indexes[1]}.");
                }
            });
        }

        private void Pay(Order order, string paymentTypeName)
        {
            var type = paymentTypeName == null
                ? world.PaymentTypes[0]
                : world.PaymentTypes.FirstOrDefault(t => string.Equals(t.Name, paymentTypeName, StringComparison.OrdinalIgnoreCase))
                  ?? throw new ArgumentException($"No payment type {paymentTypeName} in front.json.");
            var sum = order.ResultSum - order.ProcessedPaymentsSum;
            if (sum <= 0)
            {
                throw new ArgumentException($"Order {order.Number} has nothing left to pay.");
            }

            store.ChangeOrder(order.Id, o =>
            {
                o.Payments.Add(new PaymentItem { Id = Guid.NewGuid(), Sum = sum, Type = type });
                o.ProcessedPaymentsSum += sum;
            });
            Console.WriteLine($"  paid {sum.ToString(CultureInfo.InvariantCulture)} by {type.Name}");
        }

        /// <summary>
        /// Calls a registered external operation as a KDS terminal does, through Front's IOperationService;
        /// $N in the request stands for the id of order N's kitchen order.
        /// </summary>
        private void Call(string[] words)
        {
            var operationName = Word(words, 1);
            var registered = operations.GetRegisteredOperations();
            var operation = registered.FirstOrDefault(o => o.OperationName == operationName);
            if (operation.OperationName == null)
            {
                var names = registered.Count == 0 ? "none" : string.Join(", ", registered.Select(o => o.OperationName));
                throw new ArgumentException($"No external operation {operationName}; registered: {names}.");
            }

            var answer = PluginContext.Operations.CallExternalOperation<string, string>(FrontOperations.PluginModuleId,
                operation.ServiceName, operationName, Regex.Replace(words.Length > 2 ? words[2] : string.Empty, @"\$(\d+)",
                    m => FindKitchenOrder(store.TryGetOrderByNumber(int.Parse(m.Groups[1].Value))).Id.ToString()), null, null, null);
            Console.WriteLine($"  answer: {answer}");
        }

        private void Show(Order order)
        {
            var kitchenOrder = FindKitchenOrder(order);
            Console.WriteLine($"  order {order.Number}: {order.Status}, sum {Text(order.ResultSum)}, paid {Text(order.ProcessedPaymentsSum)}, "
                              + $"revision {order.Revision}");
            Console.WriteLine($"  kitchen order: {kitchenOrder.ProcessingStatus}, origin {kitchenOrder.OriginName ?? "-"}, "
                              + $"revision {kitchenOrder.Revision}");
            for (var i = 0; i < kitchenOrder.Items.Count; i++)
            {
                var item = kitchenOrder.Items[i];
                Console.WriteLine($"    {i + 1}. {item.Product.Name} x{Text(item.Amount)} at {((RestaurantSection)item.Kitchen).Name}: "
                                  + $"{item.ProcessingStatus}{(item.Deleted ? " (deleted)" : "")}");
                for (var j = 0; j < item.Modifiers.Count; j++)
                {
                    var modifier = item.Modifiers[j];
                    Console.WriteLine($"       {i + 1}.{j + 1} {modifier.Product.Name} x{Text(modifier.Amount)}"
                                      + $"{(modifier.IsSeparate ? " separate" : "")}: {modifier.ProcessingStatus}"
                                      + $"{(modifier.Deleted ? " (deleted)" : "")}");
                }
            }

            foreach (var data in kitchenOrder.ExternalData)
            {
                Console.WriteLine($"    external data {data.Key}: {data.Value.Value}");
            }
        }

        private Order FindOrder(string[] words)
        {
            var number = Number(words, 1);
            return store.TryGetOrderByNumber(number) ?? throw new ArgumentException($"No order {number}.");
        }

        private KitchenOrder FindKitchenOrder(Order order)
        {
            return store.TryGetKitchenOrderByOrderId(order.Id);
        }

        private static KitchenOrderProductItem Item(KitchenOrder kitchenOrder, int index)
        {
            if (index < 1 || index > kitchenOrder.Items.Count)
            {
                throw new ArgumentException($"Kitchen order {kitchenOrder.Number} has no item {index}.");
            }

            return kitchenOrder.Items[index - 1];
        }

        private static string Word(string[] words, int index)
        {
            return index < words.Length ? words[index] : throw new ArgumentException("Missing argument. Commands: " + Usage);
        }

        private static int Number(string[] words, int index)
        {
            return int.Parse(Word(words, index), CultureInfo.InvariantCulture);
        }

        private static decimal Amount(string[] words, int index)
        {
            return decimal.Parse(Word(words, index), CultureInfo.InvariantCulture);
        }

        private static string Text(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
