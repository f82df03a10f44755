// Stand-in for the Fentania Supervisor: an ASP.NET Core gRPC app that serves the Customer API and its
// authentication from memory, loaded from seed.json. It commands no robots.
using Fentania.Common.Connections.Protos;
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Grpc.Core;
using Grpc.Core.Interceptors;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;



namespace Fentania.Supervisor.StandIn
{
    public static class SupervisorStandIn
    {
        public static void Main(string[] args)
            => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);

            builder.Services.AddGrpc(options => options.Interceptors.Add<TokenCheck>());
            builder.Services.AddSingleton(JsonSerializer.Deserialize<Seed>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")),
                JsonSerializerOptions.Web));
            builder.Services.AddSingleton<Supervisor>();

            WebApplication app = builder.Build();

            app.MapGrpcService<AuthenticationService>();
            app.MapGrpcService<AlertService>();
            app.MapGrpcService<AssignmentService>();
            app.MapGrpcService<FentaniaService>();
            app.MapGrpcService<FentaniaTypeService>();
            app.MapGrpcService<PayloadService>();
            app.MapGrpcService<PayloadTypeService>();
            app.MapGrpcService<EntityInstanceService>();
            app.MapGrpcService<ExternalObjectService>();
            app.MapGrpcService<ExternalObjectTypeService>();
            app.MapGrpcService<WaypointConnectionService>();
            app.MapGrpcService<WorldService>();

            return app;
        }
    }

    internal sealed record Seed(
        Dictionary<string, string>  Credentials,
        WorldProto                  World,
        FentaniaProto[]             Lowpads,
        FentaniaTypeProto[]         LowpadTypes,
        PayloadTypeProto[]          PayloadTypes,
        ExternalObjectTypeProto[]   ExternalObjectTypes,
        ExternalObjectProto[]       ExternalObjects,
        EntityInstanceProto[]       EntityInstances,
        WaypointConnectionProto[]   WaypointConnections);

    internal sealed class Supervisor(Seed seed)
    {
        public Seed                                             Seed            => seed;
        public ConcurrentDictionary<string, string>             Tokens          { get; } = new();
        public Store<AlertProto, AlertEvent>                    Alerts          { get; } = new([], (type, alert) => new() { Type = type, Alert = alert });
        public Store<AssignmentProto, AssignmentEvent>          Assignments     { get; } = new([], (type, assignment) => new() { Type = type, Assignment = assignment });
        public Store<FentaniaProto, FentaniaEvent>              Lowpads         { get; } = new(seed.Lowpads, (type, fentania) => new() { Type = type, Fentania = fentania });
        public Store<PayloadProto, PayloadEvent>                Payloads        { get; } = new([], (type, payload) => new() { Type = type, Payload = payload });
        public Store<EntityInstanceProto, EntityInstanceEvent>  EntityInstances { get; } = new(seed.EntityInstances, (type, instance) => new() { Type = type, EntityInstance = instance });
        public Store<ExternalObjectProto, ExternalObjectEvent>  ExternalObjects { get; } = new(seed.ExternalObjects, (type, externalObject) => new() { Type = type, ExternalObject = externalObject });
        public Store<WorldProto, WorldEvent>                    Worlds          { get; } = new([], (_, world) => new() { World = world });
    }

    internal sealed class AuthenticationService(Supervisor supervisor)
        : AuthenticationController.AuthenticationControllerBase
    {
        public override Task<AuthenticateResponse> Authenticate(AuthenticateRequest request, ServerCallContext context)
        {
            if (!supervisor.Seed.Credentials.TryGetValue(request.Username, out string password) || password != request.Password)
                throw new RpcException(new Status(StatusCode.Unauthenticated, "Wrong username or password."));

            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

            supervisor.Tokens[token] = request.Username;

            return Task.FromResult(new AuthenticateResponse { Token = token });
        }
    }

    // Refuses every Customer API call that does not carry a token issued by Authenticate.
    internal sealed class TokenCheck(Supervisor supervisor)
        : Interceptor
    {
        public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(
            TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation)
        {
            Check(context);

            return continuation(request, context);
        }

        public override Task ServerStreamingServerHandler<TRequest, TResponse>(
            TRequest request, IServerStreamWriter<TResponse> responseStream, ServerCallContext context,
            ServerStreamingServerMethod<TRequest, TResponse> continuation)
        {
            Check(context);

            return continuation(request, responseStream, context);
        }

        private void Check(ServerCallContext context)
        {
            string authorization = context.RequestHeaders.GetValue("authorization") ?? "";

            if (context.Method.StartsWith($"/{CustomerApiReflection.Descriptor.Package}.")
                && !supervisor.Tokens.ContainsKey(authorization.Replace("Bearer ", "")))
                throw new RpcException(new Status(StatusCode.Unauthenticated, "No token issued by this Supervisor."));
        }
    }
}
