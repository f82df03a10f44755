/*
 * Holds the settings Connect uses: where to authenticate, the credentials sent there, and the
 * address for the secure channel.
 */
using System;



namespace Fentania.Common.Connections.Connectors
{
    public class GrpcConnectionOptions
    {
        public string   AuthenticationEndpoint  { get; set; }
        public string   Username                { get; set; }
        public string   Password                { get; set; }
        public Uri      RemoteAddress           { get; set; }
    }
}
