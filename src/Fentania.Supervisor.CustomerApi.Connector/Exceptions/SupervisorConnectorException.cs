/*
 * Public exception types let callers catch connector failures through the shared base type, or
 * catch the specific cases of a non-HTTPS endpoint or an unreachable server. The constructors are
 * internal, so only this assembly raises them.
 */
using System;



namespace Fentania.Supervisor.CustomerApi.Connector.Exceptions
{
    public class SupervisorConnectorException
        : Exception
    {
        internal SupervisorConnectorException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }

    public class SupervisorProtocolException
        : SupervisorConnectorException
    {
        internal SupervisorProtocolException(string endpoint)
            : base($"Invalid protocol used in endpoint \"{endpoint}\": Only HTTPS is supported.") {}
    }

    public class SupervisorUnavailableException
        : SupervisorConnectorException
    {
        internal SupervisorUnavailableException(Exception innerException = null)
            : base("The Supervisor API is not available.", innerException) {}
    }
}
