/*
 * Connects out to a TCP endpoint as a client and handles what it receives: each received chunk is
 * decrypted, evaluated by the message processor, and the reply is encrypted and sent back on the
 * same connection. A lost connection schedules a reconnect after five seconds unless
 * DisconnectAndStop has set the stop flag, so StopAsync is the way to end that loop. Cryptographic
 * failures and other errors while handling a chunk are logged and no reply is sent for it.
 */
using System.Net.Sockets;
using NetCoreServer;
using NLog;
using Ixdalin.Csr.Cryptography;
using AutomationSim.Interfaces;

namespace CsrListener;

public class TcpAutomationClient : NetCoreServer.TcpClient, ICommTransporter
{
    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Set by DisconnectAndStop and never cleared here; RetryConnect reads it after its delay, so a
    /// stop during the wait still prevents the reconnect.
    /// </summary>
    private bool _stop;
    private readonly ICryptographer _cryptographer;

    private readonly IMessageProcessor _messageProcessor;

    public string Address { get; }

    public int Port { get; }

    public TransportTypes TransportType => TransportTypes.Tcp;

    public TcpAutomationClient(string address, int port, ICryptographer cryptographer, IMessageProcessor messageProcessor) : base(address, port)
    {
        _messageProcessor = messageProcessor;
        Log.Debug($"New TCP client...{Id},address:{address}, port:{port}");
        Address = address;
        Port = port;
        _cryptographer = cryptographer;
    }

    public void DisconnectAndStop()
    {
        Log.Info($"Disconnect and Stop TCP automation client");
        _stop = true;
        DisconnectAsync();
        // Spins until the base class reports the socket closed, so this call returns only after
        // the disconnect has completed.
        while (IsConnected)
            Thread.Yield();
    }

    protected override void OnConnected()
    {
        Log.Info("... ready for TCP events");
        Log.Debug($"Connected with TCPClient({Id})... waiting for events");
    }

    /// <summary>
    /// Runs the reconnect on a pool thread so the five-second sleep does not block this callback.
    /// </summary>
    protected override void OnDisconnected()
    {
        // Wait for a while...
        Task.Run(RetryConnect);
    }

    void RetryConnect()
    {
        Log.Info("Teardown TCP transport");
        Log.Debug($"Disconnected TCPClient({Id})");

        Thread.Sleep(5000);

        // Try to connect again
        if (!_stop)
        {
            Log.Info("... retrying connection attempt");
            ConnectAsync();
        }
    }

    protected override void OnReceived(byte[] buffer, long offset, long size)
    {
        Log.Debug($"OnReceived Tcp {Address}:{Port}");
        // Copies just the received slice; each receive call is handled as one complete message.
        var encryptedMessageBytes = buffer.Skip((int)offset).Take((int)size).ToArray();

        Log.Debug("ReceivedBytes: {ReceivedBytes} from transmitter", encryptedMessageBytes.ToFormattedString());

        try
        {
            var decryptedMessageBytes = _cryptographer.Decrypt(encryptedMessageBytes);

            // Address is the configured server address, not a value taken from the message.
            var replyBytes = _messageProcessor.Evaluate(decryptedMessageBytes, Address);

            var encReply = _cryptographer.Encrypt(replyBytes);

            Log.Debug("Reply Bytes: Decrypted: {DecrytedReplyBytes}; Encrypted {EncryptedReplyBytes}", replyBytes.ToFormattedString(), encReply.ToFormattedString());

            SendAsync(encReply);
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            Log.Info("Encryption Error. Check that Receiver and B6800 encryption configuration/keys match.");
        }
        catch (Exception ex)
        {
            Log.Info(ex, "Unexpected error while processing incoming message`");
        }
    }

    protected override void OnError(SocketError error)
    {
        Log.Info($"TCP client error: {SplitEnumCamelCase(error.ToString())}");
    }

    public Task StartAsync()
    {
        Log.Info($"Attempting Connect to {Endpoint}");
        ConnectAsync();
        return Task.CompletedTask;
    }

    public Task StopAsync()
    {
        Log.Info($"Disconnecting Tcp connection to {Endpoint}");
        DisconnectAndStop();
        return Task.CompletedTask;
    }

    public static string SplitEnumCamelCase(string source)
    {
        // Inserts a space before each capital followed by a lowercase letter, then before each
        // pair of capitals; for example ConnectionRefused becomes 'Connection Refused'.
        return
            System.Text.RegularExpressions.Regex.Replace(
                System.Text.RegularExpressions.Regex.Replace(
                    source,
                    @"([A-Z][a-z])", " $1",
                    System.Text.RegularExpressions.RegexOptions.Compiled).Trim(),
                @"([A-Z][A-Z])", " $1",
                System.Text.RegularExpressions.RegexOptions.Compiled).Trim();
    }
}
