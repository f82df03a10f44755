/*
 * Provides create, list, update and delete calls for payloads, plus a separate client that lists
 * payload types. Each call forwards to the generated overload with null headers and a deadline
 * computed when the call is made. The payload client builds a payload event receive-stream in its
 * constructor and lists it in EventStreams only when useStream is true; the type client has no
 * stream.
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
    internal sealed class PayloadControllerClient
        : PayloadController.PayloadControllerClient
        , IPayloadControllerClient
        , IControllerClient
    {
        public PayloadControllerClient(
            GrpcChannel grpcChannel, 
            bool        useStream = true
        ) : base(grpcChannel)
        {
            EventStream = new(PayloadEventStream);

            // The collection expression creates a one-element GrpcStreamBase array, and
            // AsImmutableArray uses that array as its storage without copying it.
            EventStreams = useStream
                ? ImmutableCollectionsMarshal.AsImmutableArray<GrpcStreamBase>([EventStream])
                : [];
        }

        #region IControllerClient

        public GrpcReceiveStream<PayloadEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient

        #region IPayloadControllerClient

        public Grpc.Core.AsyncUnaryCall<PayloadProto> CreatePayloadAsync(CreatePayloadRequest request)
            => CreatePayloadAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        public Grpc.Core.AsyncUnaryCall<GetPayloadsResponse> GetPayloadsAsync(GetPayloadsRequest request = null)
        {
            // Passing no request sends an empty one rather than null.
            request ??= new();

            return GetPayloadsAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);
        }

        public Grpc.Core.AsyncUnaryCall<PayloadProto> UpdatePayloadAsync(UpdatePayloadRequest request)
            => UpdatePayloadAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);


        /// <summary>
        /// For example, a delete started at time t must finish by t plus 60 seconds, or the call
        /// fails with DeadlineExceeded.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<PayloadProto> DeletePayloadAsync(DeletePayloadRequest request)
            => DeletePayloadAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IPayloadControllerClient
    }

    /// <summary>
    /// This client is not stream-bearing and needs only a channel.
    /// </summary>
    internal class PayloadTypeControllerClient
        : PayloadTypeController.PayloadTypeControllerClient
        , IPayloadTypeControllerClient
    {
        public PayloadTypeControllerClient(GrpcChannel channel)
            : base(channel) { }

        #region IPayloadTypeControllerClient

        /// <summary>
        /// The request is forwarded as given; a null request is not replaced here.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<GetPayloadTypesResponse> GetPayloadTypesAsync(GetPayloadTypesRequest request)
            => GetPayloadTypesAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IPayloadTypeControllerClient
    }
}
