/*
 * Describes the client for payloads: a PayloadEvent stream and unary gRPC calls to create, list,
 * update and delete them, each returning an AsyncUnaryCall, and only the list request may be
 * omitted.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IPayloadControllerClient : IControllerClient
    {
        GrpcReceiveStream<PayloadEvent> EventStream { get; }

        Grpc.Core.AsyncUnaryCall<PayloadProto> CreatePayloadAsync(CreatePayloadRequest request);
        Grpc.Core.AsyncUnaryCall<GetPayloadsResponse> GetPayloadsAsync(GetPayloadsRequest request = null);
        Grpc.Core.AsyncUnaryCall<PayloadProto> UpdatePayloadAsync(UpdatePayloadRequest request);
        Grpc.Core.AsyncUnaryCall<PayloadProto> DeletePayloadAsync(DeletePayloadRequest request);
    }
}
