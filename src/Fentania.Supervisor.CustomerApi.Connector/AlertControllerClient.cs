/*
 * Wraps the generated alert gRPC client so that each unary call is sent with no extra headers and
 * a fresh 60-second deadline, and it exposes the server's alert events as a receive-stream object.
 * The constructor always builds that stream object; useStream only decides whether it appears in
 * EventStreams.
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
    internal sealed class AlertControllerClient
        : AlertController.AlertControllerClient
        , IAlertControllerClient
        , IControllerClient
    {
        public AlertControllerClient(
            GrpcChannel grpcChannel,
            bool        useStream = true
        ) : base(grpcChannel)
        {
            // The generated streaming method is passed as a method group and is not called, so
            // building the client makes no streaming call.
            EventStream = new(AlertEventStream);

            // AsImmutableArray adopts the one-element array without copying it. When useStream is
            // false the result is an empty array, not a default one.
            EventStreams = useStream
                ? ImmutableCollectionsMarshal.AsImmutableArray<GrpcStreamBase>([EventStream])
                : [];
        }

        #region IControllerClient

        public GrpcReceiveStream<AlertEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient

        #region IAlertControllerClient

        public Grpc.Core.AsyncUnaryCall<GetAlertsResponse> GetAlertsAsync(GetAlertsRequest request)
            => GetAlertsAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        public Grpc.Core.AsyncUnaryCall<AlertProto> CreateAlertAsync(CreateAlertRequest request)
            => CreateAlertAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        public Grpc.Core.AsyncUnaryCall<AlertProto> UpdateAlertAsync(UpdateAlertRequest request)
            => UpdateAlertAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IAlertControllerClient
    }
}
