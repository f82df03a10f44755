// Stand-in for the Fentania Supervisor: one collection of items in memory, with the events of its changes.
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Google.Protobuf;

using Grpc.Core;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;



namespace Fentania.Supervisor.StandIn
{
    internal sealed class Store<T, TEvent>(IEnumerable<T> seed, Func<EventType, T, TEvent> toEvent)
        where T : IMessage<T>
    {
        private readonly List<T>                items       = [.. seed];
        private readonly List<Channel<TEvent>>  listeners   = [];

        public T[] All()
        {
            lock (items)
                return [.. items];
        }

        public T Create(T item)
        {
            lock (items)
            {
                item.Descriptor.FindFieldByName("id").Accessor.SetValue(item, Guid.NewGuid().ToString("N"));
                items.Add(item);

                return Publish(EventType.Created, item);
            }
        }

        public T Update(T item)
            => Change(IdOf(item), _ => item);

        // Replaces the item with that id by what change makes of a copy of it.
        public T Change(string id, Func<T, T> change)
        {
            lock (items)
            {
                int index = IndexOf(id);

                return Publish(EventType.Updated, items[index] = change(items[index].Clone()));
            }
        }

        public T Delete(string id)
        {
            lock (items)
            {
                int index = IndexOf(id);
                T   item  = items[index];

                items.RemoveAt(index);

                return Publish(EventType.Deleted, item);
            }
        }

        // Sends the first events, then every event of this store, until the call ends or the app stops.
        public async Task Stream(IServerStreamWriter<TEvent> writer, ServerCallContext context, params TEvent[] first)
        {
            Channel<TEvent> listener = Channel.CreateUnbounded<TEvent>();

            lock (items)
                listeners.Add(listener);

            CancellationToken stopping = context.GetHttpContext().RequestServices
                .GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;

            using CancellationTokenSource ending = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken, stopping);

            try
            {
                await context.WriteResponseHeadersAsync(new Metadata());

                foreach (TEvent message in first)
                    await writer.WriteAsync(message);

                await foreach (TEvent message in listener.Reader.ReadAllAsync(ending.Token))
                    await writer.WriteAsync(message);
            }
            catch (OperationCanceledException) { }
            finally
            {
                lock (items)
                    listeners.Remove(listener);
            }
        }

        private static string IdOf(T item)
            => (string)item.Descriptor.FindFieldByName("id").Accessor.GetValue(item);

        private int IndexOf(string id)
        {
            int index = items.FindIndex(item => IdOf(item) == id);

            return index >= 0 ? index : throw new RpcException(new Status(StatusCode.NotFound, $"No {typeof(T).Name} with id \"{id}\"."));
        }

        private T Publish(EventType type, T item)
        {
            foreach (Channel<TEvent> listener in listeners)
                listener.Writer.TryWrite(toEvent(type, item.Clone()));

            return item;
        }
    }
}
