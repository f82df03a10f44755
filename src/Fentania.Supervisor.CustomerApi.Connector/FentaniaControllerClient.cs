/*
 * Wraps two generated clients. The first lists lowpads, updates an item, cancels waiting and
 * triggers an emergency stop; the second only lists types. Each wrapper sends null headers and an
 * absolute deadline 60 seconds after the call. Unlike the other stream-bearing clients, this
 * constructor gathers streams in a list and then copies the list into EventStreams, adding the
 * event stream only when its stream flag is set.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Grpc.Net.Client;

using System.Collections.Generic;
using System.Collections.Immutable;



namespace Fentania.Supervisor.CustomerApi.Connector
{
    internal sealed class FentaniaControllerClient
        : FentaniaController.FentaniaControllerClient
        , IFentaniaControllerClient
        , IControllerClient
    {
        public FentaniaControllerClient(
            GrpcChannel grpcChannel,
            bool        useFentaniaStream = true,
            bool        useRouteStream  = true
        ) : base(grpcChannel)
        {
            // The list allows streams to be added conditionally. ToImmutableArray copies it, so
            // later changes to the list would not reach EventStreams.
            List <GrpcStreamBase> streams = [];

            // The event stream is created whatever the flags say; the flags only control whether
            // it is listed.
            EventStream = new(FentaniaEventStream);

            if (useFentaniaStream)
                streams
                    .Add(EventStream);

            EventStreams = ImmutableArray.ToImmutableArray(streams);
        }

        #region IControllerClient

        public GrpcReceiveStream<FentaniaEvent> EventStream { get; }

        public ImmutableArray<GrpcStreamBase> EventStreams { get; }

        #endregion IControllerClient

        #region IFentaniaControllerClient

        #region Lowpads

        public Grpc.Core.AsyncUnaryCall<GetLowpadsResponse> GetLowpadsAsync(GetLowpadsRequest request = null)
        {
            // An omitted request becomes an empty message whose fields all keep their defaults.
            request ??= new();

            return GetLowpadsAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);
        }

        public Grpc.Core.AsyncUnaryCall<FentaniaProto> UpdateFentaniaAsync(UpdateFentaniaRequest request)
            => UpdateFentaniaAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion Lowpads

        #region Tasks

        public Grpc.Core.AsyncUnaryCall<FentaniaProto> CancelWaitingAsync(CancelWaitingRequest request)
            => CancelWaitingAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        /// <summary>
        /// No cancellation token is passed, so the caller cannot cancel this call through a token;
        /// the 60-second deadline still applies.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<FentaniaProto> EmergencyStopAsync(EmergencyStopRequest request)
            => EmergencyStopAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion Tasks

        #endregion IFentaniaControllerClient
    }

    /// <summary>
    /// This client has no event stream and does not implement IControllerClient; it only lists
    /// types.
    /// </summary>
    internal class FentaniaTypeControllerClient
        : FentaniaTypeController.FentaniaTypeControllerClient
        , IFentaniaTypeControllerClient
    {
        public FentaniaTypeControllerClient(GrpcChannel channel)
            : base(channel) { }

        #region IFentaniaTypeControllerClient

        public Grpc.Core.AsyncUnaryCall<GetFentaniaTypesResponse> GetFentaniaTypesAsync(GetFentaniaTypesRequest request)
            => GetFentaniaTypesAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IFentaniaTypeControllerClient
    }
}
