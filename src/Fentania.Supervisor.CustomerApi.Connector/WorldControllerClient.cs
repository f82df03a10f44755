/*
 * Carries only the world event receive-stream and has no unary wrappers. The stream is always
 * created; EventStreams contains it when useStream is true and is empty otherwise.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Grpc.Net.Client;

using System.Collections.Immutable;
using System.Runtime.InteropServices;



namespace Fentania.Supervisor.CustomerApi.Connector
{
    internal sealed class WorldControllerClient
        : WorldController.WorldControllerClient
        , IWorldControllerClient
        , IControllerClient
    {
        public WorldControllerClient(
            GrpcChannel grpcChannel,
            bool        useStream = true
        ) : base(grpcChannel)
        {
            EventStream = new(WorldEventStream);

            // The array produced by the collection expression becomes the ImmutableArray's storage
            // directly, because AsImmutableArray does not copy.
            EventStreams = useStream
                ? ImmutableCollectionsMarshal.AsImmutableArray<GrpcStreamBase>([EventStream])
                : [];
        }

        #region IControllerClient

        public GrpcReceiveStream<WorldEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient
    }
}
