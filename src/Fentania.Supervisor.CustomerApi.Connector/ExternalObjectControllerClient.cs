/*
 * Holds two clients for external objects. One lists, updates and deletes objects and carries an
 * event receive-stream; the other only lists object types and has no stream. Every wrapper
 * forwards to the generated overload with null headers and a deadline 60 seconds after the call.
 * The object client always builds its stream, and the useStream flag decides whether it is listed
 * in EventStreams.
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
    internal sealed class ExternalObjectControllerClient
        : ExternalObjectController.ExternalObjectControllerClient
        , IExternalObjectControllerClient
        , IControllerClient
    {
        public ExternalObjectControllerClient(
            GrpcChannel grpcChannel,
            bool        useStream = true
        ) : base(grpcChannel)
        {
            EventStream = new(ExternalObjectEventStream);

            // An empty ImmutableArray, not a default one, is stored when streaming is off. Callers
            // can therefore enumerate EventStreams without a default-array check.
            EventStreams = useStream
                ? ImmutableCollectionsMarshal.AsImmutableArray<GrpcStreamBase>([EventStream])
                : [];
        }

        #region IControllerClient

        public GrpcReceiveStream<ExternalObjectEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient

        #region IExternalObjectControllerClient

        public Grpc.Core.AsyncUnaryCall<GetExternalObjectsResponse> GetExternalObjectsAsync(GetExternalObjectsRequest request = null)
        {
            // Null becomes an empty request, so GetExternalObjectsAsync() sends one with all
            // fields at their defaults.
            request ??= new();

            return GetExternalObjectsAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);
        }

        public Grpc.Core.AsyncUnaryCall<ExternalObjectProto> UpdateExternalObjectAsync(UpdateExternalObjectRequest request)
            => UpdateExternalObjectAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        public Grpc.Core.AsyncUnaryCall<ExternalObjectProto> DeleteExternalObjectAsync(DeleteExternalObjectRequest request)
            => DeleteExternalObjectAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IExternalObjectControllerClient
    }

    /// <summary>
    /// This class does not implement IControllerClient, so it has no EventStream and adds nothing
    /// to any stream list.
    /// </summary>
    internal class ExternalObjectTypeControllerClient
        : ExternalObjectTypeController.ExternalObjectTypeControllerClient
        , IExternalObjectTypeControllerClient
    {
        public ExternalObjectTypeControllerClient(GrpcChannel channel)
            : base(channel) { }

        #region IExternalObjectTypeControllerClient

        /// <summary>
        /// Unlike GetExternalObjectsAsync, this method does not replace a null request; it passes
        /// it straight to the generated overload.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<GetExternalObjectTypesResponse> GetExternalObjectTypesAsync(GetExternalObjectTypesRequest request)
            => GetExternalObjectTypesAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IExternalObjectTypeControllerClient
    }
}
