/*
 * Gives the assignment create, list, update and unlink calls a deadline read from
 * SupervisorCustomerApi.Deadline at the moment of each call, and passes null headers to the
 * generated overloads. An assignment event receive-stream is created in the constructor and is
 * listed in EventStreams only when useStream is true.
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
    internal sealed class AssignmentControllerClient
        : AssignmentController.AssignmentControllerClient
        , IAssignmentControllerClient
        , IControllerClient
    {
        public AssignmentControllerClient(
            GrpcChannel grpcChannel, 
            bool        useStream = true
        ) : base(grpcChannel)
        {
            EventStream = new(AssignmentEventStream);

            // With useStream false, EventStream still exists and can be used directly; it is only
            // left out of EventStreams.
            EventStreams = useStream
                ? ImmutableCollectionsMarshal.AsImmutableArray<GrpcStreamBase>([EventStream])
                : [];
        }

        #region IControllerClient

        public GrpcReceiveStream<AssignmentEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient

        #region IAssignmentControllerClient

        public Grpc.Core.AsyncUnaryCall<AssignmentProto> CreateAssignmentAsync(CreateAssignmentRequest request)
            => CreateAssignmentAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        public Grpc.Core.AsyncUnaryCall<GetAssignmentsResponse> GetAssignmentsAsync(GetAssignmentsRequest request = null)
        {
            // A null request is replaced by an empty message with every field at its default, so
            // GetAssignmentsAsync() with no argument still sends a request.
            request ??= new();

            return GetAssignmentsAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);
        }

        public Grpc.Core.AsyncUnaryCall<AssignmentProto> UpdateAssignmentAsync(UpdateAssignmentRequest request)
            => UpdateAssignmentAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        /// <summary>
        /// Like the other wrappers, this three-argument call resolves to the generated overload
        /// that takes headers, a deadline and a cancellation token. The token stays at its default,
        /// so no token can cancel the call.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<AssignmentProto> UnlinkFentaniaFromAssignmentAsync(UnlinkFentaniaRequest request)
            => UnlinkFentaniaFromAssignmentAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IAssignmentControllerClient
    }
}
