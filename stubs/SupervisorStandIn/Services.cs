// Stand-in for the Fentania Supervisor: the eleven Customer API services, over the stores of Supervisor.
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Google.Protobuf.WellKnownTypes;

using Grpc.Core;

using System.Threading.Tasks;



namespace Fentania.Supervisor.StandIn
{
    internal sealed class AlertService(Supervisor supervisor)
        : AlertController.AlertControllerBase
    {
        public override Task<GetAlertsResponse> GetAlerts(GetAlertsRequest request, ServerCallContext context)
            => Task.FromResult(new GetAlertsResponse { Alerts = { supervisor.Alerts.All() } });

        public override Task<AlertProto> CreateAlert(CreateAlertRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Alerts.Create(request.Alert));

        public override Task<AlertProto> UpdateAlert(UpdateAlertRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Alerts.Update(request.Alert));

        public override Task AlertEventStream(Empty request, IServerStreamWriter<AlertEvent> responseStream, ServerCallContext context)
            => supervisor.Alerts.Stream(responseStream, context);
    }

    internal sealed class AssignmentService(Supervisor supervisor)
        : AssignmentController.AssignmentControllerBase
    {
        public override Task<AssignmentProto> CreateAssignment(CreateAssignmentRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Assignments.Create(request.Assignment));

        public override Task<GetAssignmentsResponse> GetAssignments(GetAssignmentsRequest request, ServerCallContext context)
            => Task.FromResult(new GetAssignmentsResponse { Assignments = { supervisor.Assignments.All() } });

        public override Task<AssignmentProto> UpdateAssignment(UpdateAssignmentRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Assignments.Update(request.Assignment));

        public override Task<AssignmentProto> UnlinkFentaniaFromAssignment(UnlinkFentaniaRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Assignments.Change(request.AssignmentId, assignment =>
            {
                assignment.FentaniaId = "";

                return assignment;
            }));

        public override Task AssignmentEventStream(Empty request, IServerStreamWriter<AssignmentEvent> responseStream, ServerCallContext context)
            => supervisor.Assignments.Stream(responseStream, context);
    }

    internal sealed class FentaniaService(Supervisor supervisor)
        : FentaniaController.FentaniaControllerBase
    {
        public override Task<GetLowpadsResponse> GetLowpads(GetLowpadsRequest request, ServerCallContext context)
            => Task.FromResult(new GetLowpadsResponse { Lowpads = { supervisor.Lowpads.All() } });

        public override Task<FentaniaProto> UpdateFentania(UpdateFentaniaRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Lowpads.Update(request.Fentania));

        public override Task<FentaniaProto> CancelWaiting(CancelWaitingRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Lowpads.Change(request.FentaniaId, fentania =>
            {
                fentania.Waiting = false;

                return fentania;
            }));

        public override Task<FentaniaProto> EmergencyStop(EmergencyStopRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Lowpads.Change(request.FentaniaId, fentania =>
            {
                fentania.EmergencyStopped = true;

                return fentania;
            }));

        public override Task FentaniaEventStream(Empty request, IServerStreamWriter<FentaniaEvent> responseStream, ServerCallContext context)
            => supervisor.Lowpads.Stream(responseStream, context);
    }

    internal sealed class FentaniaTypeService(Supervisor supervisor)
        : FentaniaTypeController.FentaniaTypeControllerBase
    {
        public override Task<GetFentaniaTypesResponse> GetFentaniaTypes(GetFentaniaTypesRequest request, ServerCallContext context)
            => Task.FromResult(new GetFentaniaTypesResponse { FentaniaTypes = { supervisor.Seed.LowpadTypes } });
    }

    internal sealed class PayloadService(Supervisor supervisor)
        : PayloadController.PayloadControllerBase
    {
        public override Task<PayloadProto> CreatePayload(CreatePayloadRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Payloads.Create(request.Payload));

        public override Task<GetPayloadsResponse> GetPayloads(GetPayloadsRequest request, ServerCallContext context)
            => Task.FromResult(new GetPayloadsResponse { Payloads = { supervisor.Payloads.All() } });

        public override Task<PayloadProto> UpdatePayload(UpdatePayloadRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Payloads.Update(request.Payload));

        public override Task<PayloadProto> DeletePayload(DeletePayloadRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.Payloads.Delete(request.Id));

        public override Task PayloadEventStream(Empty request, IServerStreamWriter<PayloadEvent> responseStream, ServerCallContext context)
            => supervisor.Payloads.Stream(responseStream, context);
    }

    internal sealed class PayloadTypeService(Supervisor supervisor)
        : PayloadTypeController.PayloadTypeControllerBase
    {
        public override Task<GetPayloadTypesResponse> GetPayloadTypes(GetPayloadTypesRequest request, ServerCallContext context)
            => Task.FromResult(new GetPayloadTypesResponse { PayloadTypes = { supervisor.Seed.PayloadTypes } });
    }

    internal sealed class EntityInstanceService(Supervisor supervisor)
        : EntityInstanceController.EntityInstanceControllerBase
    {
        public override Task<GetEntityInstancesResponse> GetEntityInstances(GetEntityInstancesRequest request, ServerCallContext context)
            => Task.FromResult(new GetEntityInstancesResponse { EntityInstances = { supervisor.EntityInstances.All() } });

        public override Task<EntityInstanceProto> UpdateEntityInstance(UpdateEntityInstanceRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.EntityInstances.Update(request.EntityInstance));

        public override Task EntityInstanceEventStream(Empty request, IServerStreamWriter<EntityInstanceEvent> responseStream, ServerCallContext context)
            => supervisor.EntityInstances.Stream(responseStream, context);
    }

    internal sealed class ExternalObjectService(Supervisor supervisor)
        : ExternalObjectController.ExternalObjectControllerBase
    {
        public override Task<GetExternalObjectsResponse> GetExternalObjects(GetExternalObjectsRequest request, ServerCallContext context)
            => Task.FromResult(new GetExternalObjectsResponse { ExternalObjects = { supervisor.ExternalObjects.All() } });

        public override Task<ExternalObjectProto> UpdateExternalObject(UpdateExternalObjectRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.ExternalObjects.Update(request.ExternalObject));

        public override Task<ExternalObjectProto> DeleteExternalObject(DeleteExternalObjectRequest request, ServerCallContext context)
            => Task.FromResult(supervisor.ExternalObjects.Delete(request.Id));

        public override Task ExternalObjectEventStream(Empty request, IServerStreamWriter<ExternalObjectEvent> responseStream, ServerCallContext context)
            => supervisor.ExternalObjects.Stream(responseStream, context);
    }

    internal sealed class ExternalObjectTypeService(Supervisor supervisor)
        : ExternalObjectTypeController.ExternalObjectTypeControllerBase
    {
        public override Task<GetExternalObjectTypesResponse> GetExternalObjectTypes(GetExternalObjectTypesRequest request, ServerCallContext context)
            => Task.FromResult(new GetExternalObjectTypesResponse { ExternalObjectTypes = { supervisor.Seed.ExternalObjectTypes } });
    }

    internal sealed class WaypointConnectionService(Supervisor supervisor)
        : WaypointConnectionController.WaypointConnectionControllerBase
    {
        public override Task<GetWaypointConnectionsResponse> GetWaypointConnections(GetWaypointConnectionsRequest request, ServerCallContext context)
            => Task.FromResult(new GetWaypointConnectionsResponse { WaypointConnections = { supervisor.Seed.WaypointConnections } });
    }

    internal sealed class WorldService(Supervisor supervisor)
        : WorldController.WorldControllerBase
    {
        public override Task WorldEventStream(Empty request, IServerStreamWriter<WorldEvent> responseStream, ServerCallContext context)
            => supervisor.Worlds.Stream(responseStream, context, new WorldEvent { World = supervisor.Seed.World });
    }
}
