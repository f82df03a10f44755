/*
 * Exposes listing and updating of entity instances, each with a deadline 60 seconds after the call
 * starts, plus a receive-stream for entity instance events. The stream object always exists, and
 * EventStreams holds it only when useStream is true.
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
    internal sealed class EntityInstanceControllerClient
        : EntityInstanceController.EntityInstanceControllerClient
        , IEntityInstanceControllerClient
        , IControllerClient
    {
        public EntityInstanceControllerClient(
            GrpcChannel grpcChannel,
            bool        useStream = true
        ) : base(grpcChannel)
        {
            // Only the method group is stored here; no streaming call is made while the client is
            // being built.
            EventStream = new(EntityInstanceEventStream);

            EventStreams = useStream
                ? ImmutableCollectionsMarshal.AsImmutableArray<GrpcStreamBase>([EventStream])
                : [];
        }

        #region IControllerClient

        public GrpcReceiveStream<EntityInstanceEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient

        #region IEntityInstanceControllerClient

        public Grpc.Core.AsyncUnaryCall<GetEntityInstancesResponse> GetEntityInstancesAsync(GetEntityInstancesRequest request = null)
        {
            // With no argument, an empty request is sent instead of null, so every request field
            // keeps its protobuf default.
            request ??= new();

            return GetEntityInstancesAsync(
                request, null,
                SupervisorCustomerApi.Deadline);
        }

        /// <summary>
        /// Once the absolute deadline passes, gRPC ends the call with status DeadlineExceeded,
        /// which shows up as an RpcException when the call is awaited.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<EntityInstanceProto> UpdateEntityInstanceAsync(UpdateEntityInstanceRequest request)
            => UpdateEntityInstanceAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IEntityInstanceControllerClient
    }
}
