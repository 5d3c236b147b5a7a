/*
 * Small carriers passed between the transports and their listeners: where a message came from, its
 * raw bytes with their source, and the payloads of the start, stop and send-error events. They
 * hold no behaviour; their values come from their constructors or their setters.
 */
using System.Net;

namespace AutomationSim.Interfaces;

/// <summary>
/// Where a message came from and on which transport, so the reply goes back the same way.
/// </summary>
public class SessionInfo
{
    public TransportTypes TransportType { get; set; }
    public IPEndPoint EventSourceIpEndpoint { get; set; }
    /// <summary>
    /// Tells apart the senders and connections that share one transport.
    /// </summary>
    public Guid SessionId { get; set; }
}

public class IncomingMessage
{
    public IncomingMessage(byte[] messageBytes, string sourceAddress)
    {
        // The array is stored as given, not copied, so it stays shared with whoever passed it in.
        MessageBytes = messageBytes;
        SourceAddress = sourceAddress;
    }

    public byte[] MessageBytes { get; }
    public string SourceAddress { get; }
}

public class StartedEventArgs : EventArgs
{
    public StartedEventArgs(string description) => Description = description;
    public string Description { get; }
}

public class StoppedEventArgs : EventArgs
{
    public StoppedEventArgs(string description) => Description = description;
    public string Description { get; }
}

public class SendErrorEventArgs : EventArgs
{
    public SendErrorEventArgs(string message, Exception exception)
    {
        Message = message;
        Exception = exception;
    }

    public string Message { get; }
    public Exception Exception { get; }
}

public class ExceptionEventArgs : EventArgs
{
}

public class DataArrivedEventArgs : EventArgs
{
}
