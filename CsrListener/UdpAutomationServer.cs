/*
 * Listens for UDP datagrams on one endpoint; each datagram is decrypted, evaluated by the message
 * processor, and the reply is encrypted and sent back to the sender's endpoint. Receiving runs one
 * datagram at a time: OnStarted posts the first receive and OnReceived posts the next one in its
 * finally block, so an error while handling a datagram does not stop the listener. Stopping raises
 * Stopped and then disposes the server.
 */
using System.Net;
using NLog;
using AutomationSim.Interfaces;
using NetCoreServer;
using Ixdalin.Csr.Cryptography;

namespace CsrListener;

public class UdpAutomationServer : UdpServer, ICommTransporter
{
    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    private readonly ICryptographer _cryptographer;
    private readonly IMessageProcessor _messageProcessor;
    /// <summary>
    /// Address and port text used in log lines and in the Started and Stopped event arguments.
    /// </summary>
    private readonly string _description;

    public UdpAutomationServer(IPEndPoint endpoint, ICryptographer cryptographer, IMessageProcessor messageProcessor) : base(endpoint)
    {
        _cryptographer = cryptographer;
        _messageProcessor = messageProcessor;
        _description = $"{endpoint.Address}:{endpoint.Port}";
        Log.Debug($"New Udp server...{Id}");
        Address = endpoint.Address.ToString();
        Port = endpoint.Port;
    }

    public event EventHandler<StartedEventArgs>? Started;
    public event EventHandler<StoppedEventArgs>? Stopped;
    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;
    public event EventHandler<SendErrorEventArgs>? SendErrorOccurred;
    public event EventHandler<DataArrivedEventArgs>? DataArrived;

    protected override void OnStarted()
    {
        Log.Info($"... ready for UDP Events");
        Log.Debug($"UdpAutomationServer started on {_description}");
        Started?.Invoke(this, new StartedEventArgs(_description));
        // Without this first receive no datagram would be read.
        ReceiveAsync();
    }

    protected override void OnStopped()
    {
        Log.Info("Teardown UDP transport");
        Log.Debug($"UdpAutomationServer stopped on {_description}");
        Stopped?.Invoke(this, new StoppedEventArgs(_description));

        // Disposed right after the Stopped event, so its handlers run before disposal.
        Dispose();
    }

    protected override void OnReceived(EndPoint endPoint, byte[] buffer, long offset, long size)
    {
        Log.Debug($"OnReceived Udp from {endPoint}");
        var encryptedMessageBytes = buffer.Skip((int)offset).Take((int)size).ToArray();

        try
        {
            var decryptedMessageBytes = _cryptographer.Decrypt(encryptedMessageBytes);

            new IncomingMessage(decryptedMessageBytes, endPoint.ToString());

            Log.Debug($"Udp Data received from EndPoint {endPoint} encrypted: {encryptedMessageBytes.ToFormattedString()}, decrypted: {decryptedMessageBytes.ToFormattedString()}");

            // The cast requires an IP endpoint; only the address, without the port, is passed on
            // as the receiver address.
            var ipEndPoint = (IPEndPoint)endPoint;

            var replyMessageBytes = _messageProcessor.Evaluate(decryptedMessageBytes, ipEndPoint.Address.ToString());

            // Captures the sender's endpoint so the reply goes back to that exact address and
            // port.
            var sessionInfo = new SessionInfo()
            {
                TransportType = TransportTypes.Udp,
                EventSourceIpEndpoint = ipEndPoint,
                SessionId = this.Id,
            };

            SendToClientAsync(replyMessageBytes, sessionInfo);

        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            Log.Info($"Encryption Error. Check that Receiver and B6800 encryption configuration/keys match.");
        }
        catch (Exception ex)
        {
            Log.Info(ex, "Unexpected error while processing incoming message`");
        }
        finally
        {
            // Runs after success and after every caught error, so the next datagram is always
            // requested.
            ReceiveAsync();
        }
    }

    public Task StopAsync()
    {
        Log.Debug("StopAsync");
        this.Stop();

        return Task.CompletedTask;
    }

    public Task SendToClientAsync(byte[] replyMessageBytes, SessionInfo sessionInfo)
    {
        // An encryption failure here is not caught in this method; when called from OnReceived it
        // lands in that method's handlers.
        var encReply = _cryptographer.Encrypt(replyMessageBytes);

        Log.Debug($"SendAsync. MessageBytes: {replyMessageBytes.ToFormattedString()}, Encrypted: {encReply.ToFormattedString()}, RemoteAddress: {sessionInfo.EventSourceIpEndpoint}");

        // Send the message back
        try
        {
            // Send failures are logged and reported through SendErrorOccurred instead of being
            // thrown to the caller.
            SendAsync(sessionInfo.EventSourceIpEndpoint, encReply);

        }
        catch (System.Exception ex)
        {
            Log.Error(ex, $"Error sending response back to {sessionInfo.EventSourceIpEndpoint}");
            SendErrorOccurred?.Invoke(this, new SendErrorEventArgs($"Could not send packet.\nSessionInfo: '{sessionInfo}'", ex));
        }

        // Returns a completed task whether or not the send was accepted.
        return Task.CompletedTask;
    }

    public Task StartAsync()
    {
        Log.Debug("StartAsync");
        // Start listening to endpoint
        this.Start();
        return Task.CompletedTask;
    }

    public string Address { get; }

    public int Port { get; }

    public TransportTypes TransportType => TransportTypes.Udp;
}
