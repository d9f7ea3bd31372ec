// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// Front's change notifications. As in Front, they reach the plug-in on another thread than the change:
    /// one event thread delivers them in the order the changes were made.
    /// </summary>
    public sealed class Notifications : INotificationService, IDisposable
    {
        private readonly Subject<IRestaurant> restaurantChanged = new Subject<IRestaurant>();
        private readonly Subject<EntityChangedEventArgs<IKitchenOrder>> kitchenOrderChanged = new Subject<EntityChangedEventArgs<IKitchenOrder>>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly EventLoopScheduler eventThread = new EventLoopScheduler();
        private readonly ILog log;

        public Notifications(ILog log)
        {
            this.log = log;
        }

        /// <summary>Never raised: the stand-in's restaurant does not change.</summary>
        public IObservable<IRestaurant> RestaurantChanged => restaurantChanged;

        public IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged => kitchenOrderChanged;

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;

        // The SDK stand-in's EntityEventType has only Inserted, so every change is raised with it.
        public void RaiseOrderChanged(IOrder order)
        {
            Raise(orderChanged, new EntityChangedEventArgs<IOrder>(order, EntityEventType.Inserted));
        }

        public void RaiseKitchenOrderChanged(IKitchenOrder kitchenOrder)
        {
            Raise(kitchenOrderChanged, new EntityChangedEventArgs<IKitchenOrder>(kitchenOrder, EntityEventType.Inserted));
        }

        /// <summary>Waits until every event raised so far has been delivered.</summary>
        public void Flush()
        {
            using (var delivered = new ManualResetEventSlim())
            {
                eventThread.Schedule(delivered.Set);
                delivered.Wait();
            }
        }

        public void Dispose()
        {
            eventThread.Dispose();
        }

        private void Raise<T>(Subject<T> subject, T args)
        {
            eventThread.Schedule(() =>
            {
                try
                {
                    subject.OnNext(args);
                }
                catch (Exception e)
                {
                    log.Error("A subscriber of a Front change event threw.", e);
                }
            });
        }
    }
}
