/*
 * Describes the client for assignments: an AssignmentEvent stream and unary gRPC calls to create,
 * list, update and unlink a Fentania from an assignment, each returning an AsyncUnaryCall.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IAssignmentControllerClient : IControllerClient
    {
        GrpcReceiveStream<AssignmentEvent> EventStream { get; }

        Grpc.Core.AsyncUnaryCall<AssignmentProto> CreateAssignmentAsync(CreateAssignmentRequest request);
        /// <summary>
        /// The request may be omitted, in which case the implementation receives null.
        /// </summary>
        Grpc.Core.AsyncUnaryCall<GetAssignmentsResponse> GetAssignmentsAsync(GetAssignmentsRequest request = null);
        Grpc.Core.AsyncUnaryCall<AssignmentProto> UpdateAssignmentAsync(UpdateAssignmentRequest request);
        Grpc.Core.AsyncUnaryCall<AssignmentProto> UnlinkFentaniaFromAssignmentAsync(UnlinkFentaniaRequest request);
    }
}
