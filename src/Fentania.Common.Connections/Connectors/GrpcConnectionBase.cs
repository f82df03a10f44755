/*
 * Authenticates over a short-lived channel, then opens a secure channel whose calls carry the
 * bearer token it got back. The subclass creates its clients on that channel, and every event
 * stream those clients expose is opened. Streams are found by reflection over the concrete type's
 * public properties, so clients must be created in InitializeClients and exposed as properties
 * that implement IControllerClient. The atomically swapped connected flag makes OnConnectionLost
 * fire at most once per connection, and never after DisconnectAsync.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Protos;
using Fentania.Common.Connections.Streams;

using Grpc.Core;
using Grpc.Net.Client;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;



namespace Fentania.Common.Connections.Connectors
{
    public abstract class GrpcConnectionBase
        : IAsyncDisposable
    {
        private readonly ILogger logger;

        private GrpcChannel                     channel;
        private ImmutableArray<GrpcStreamBase>  streams = [];
        /// <summary>
        /// Holds 1 while connected and 0 otherwise; it is an int so that Interlocked.Exchange can
        /// swap it.
        /// </summary>
        private int                             connected;

        public EventHandler OnConnected      { get; set; }
        public EventHandler OnConnectionLost { get; set; }

        protected GrpcConnectionBase(ILogger logger = null)
            => this.logger = logger;

        public virtual void Connect(GrpcConnectionOptions grpcConnectionOptions, CancellationToken token = default)
        {
            string accessToken;

            // This channel is disposed as soon as the token is fetched, and the token is then
            // reused for every call on the main channel.
            using (GrpcChannel authenticationChannel = GrpcChannel.ForAddress(grpcConnectionOptions.AuthenticationEndpoint))
                accessToken = new AuthenticationController.AuthenticationControllerClient(authenticationChannel)
                    .Authenticate(
                        new AuthenticateRequest
                        {
                            Username = grpcConnectionOptions.Username,
                            Password = grpcConnectionOptions.Password,
                        },
                        cancellationToken: token)
                    .Token;

            // Adds the token to the metadata of each call as an authorization header.
            CallCredentials credentials = CallCredentials.FromInterceptor((_, metadata) =>
            {
                metadata.Add("authorization", $"Bearer {accessToken}");

                return Task.CompletedTask;
            });

            channel = GrpcChannel.ForAddress(
                grpcConnectionOptions.RemoteAddress,
                new GrpcChannelOptions { Credentials = ChannelCredentials.Create(ChannelCredentials.SecureSsl, credentials) });

            InitializeClients(channel);

            // OfType drops any property whose value is null or does not implement
            // IControllerClient.
            streams = GetType()
                .GetProperties()
                .Select(property => property.GetValue(this))
                .OfType<IControllerClient>()
                .SelectMany(client => client.EventStreams)
                .ToImmutableArray();

            // Blocks until every stream has its response headers; if any open fails, the exception
            // propagates here and connected stays 0.
            Task.WhenAll(streams.Select(stream => stream.OpenAsync(token)))
                .GetAwaiter()
                .GetResult();

            // Set before any stream starts receiving, so the first stream that ends can report the
            // loss.
            connected = 1;

            logger?.LogInformation("Connected to {RemoteAddress} with {StreamCount} event streams", grpcConnectionOptions.RemoteAddress, streams.Length);

            OnConnected?.Invoke(this, EventArgs.Empty);

            // Reading starts only after OnConnected has run, so handlers attached there see every
            // message.
            foreach (GrpcStreamBase stream in streams)
                stream.StartReceiving(OnStreamEnded);
        }

        private void OnStreamEnded(Exception error)
        {
            // Only the caller that swaps 1 to 0 reports; later stream ends, and ends caused by
            // DisconnectAsync, return here.
            if (Interlocked.Exchange(ref connected, 0) == 0)
                return;

            logger?.LogWarning(error, "Connection lost: an event stream ended");

            OnConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        public async Task DisconnectAsync()
        {
            // Cleared first so that the streams ending as they are cancelled do not raise
            // OnConnectionLost.
            Interlocked.Exchange(ref connected, 0);

            await Task.WhenAll(streams.Select(stream => stream.CloseAsync())).ConfigureAwait(false);

            // The channel is still null if Connect was never called or failed before creating it.
            channel?.Dispose();

            logger?.LogInformation("Disconnected");
        }

        public async ValueTask DisposeAsync()
            => await DisconnectAsync().ConfigureAwait(false);

        protected abstract void InitializeClients(GrpcChannel channel);
    }
}
