/*
 * Describes the client for external objects: an ExternalObjectEvent stream and unary gRPC calls to
 * list, update and delete them, where delete also answers with an ExternalObjectProto.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IExternalObjectControllerClient : IControllerClient
    {
        GrpcReceiveStream<ExternalObjectEvent> EventStream { get; }

        /// <summary>
        /// The request may be omitted and then defaults to null.
        /// </summary>
        Grpc.Core.AsyncUnaryCall<GetExternalObjectsResponse> GetExternalObjectsAsync(GetExternalObjectsRequest request = null);
        Grpc.Core.AsyncUnaryCall<ExternalObjectProto> UpdateExternalObjectAsync(UpdateExternalObjectRequest request);
        Grpc.Core.AsyncUnaryCall<ExternalObjectProto> DeleteExternalObjectAsync(DeleteExternalObjectRequest request);
    }
}
