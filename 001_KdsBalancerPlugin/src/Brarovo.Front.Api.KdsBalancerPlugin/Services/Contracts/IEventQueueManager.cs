namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IEventQueueManager<T>
{
    void Enqueue(T item);
}
