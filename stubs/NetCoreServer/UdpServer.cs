// Stand-in for the UDP server of the NetCoreServer package, which no registry here serves.
// Only what UdpAutomationServer calls, on a real socket bound to the given endpoint.
using System.Net;
using System.Net.Sockets;

namespace NetCoreServer;

public class UdpServer : IDisposable
{
    private readonly byte[] _receiveBuffer = new byte[65536];
    private Socket _socket;
    private int _receiving;

    public UdpServer(IPEndPoint endpoint)
    {
        Endpoint = endpoint;
    }

    public Guid Id { get; } = Guid.NewGuid();
    public IPEndPoint Endpoint { get; }
    public bool IsStarted { get; private set; }

    public virtual bool Start()
    {
        if (IsStarted)
            return false;
        _socket = new Socket(Endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        _socket.Bind(Endpoint);
        IsStarted = true;
        OnStarted();
        return true;
    }

    public virtual bool Stop()
    {
        if (!IsStarted)
            return false;
        IsStarted = false;
        _socket.Dispose();
        _socket = null;
        OnStopped();
        return true;
    }

    /// <summary>
    /// Waits for one datagram and hands it to OnReceived. Does nothing while a receive is
    /// already pending, so OnReceived must call it again for the next datagram.
    /// </summary>
    public virtual void ReceiveAsync()
    {
        var socket = _socket;
        if (socket == null || Interlocked.Exchange(ref _receiving, 1) == 1)
            return;

        Task.Run(async () =>
        {
            SocketReceiveFromResult result;
            try
            {
                result = await socket.ReceiveFromAsync(new ArraySegment<byte>(_receiveBuffer), SocketFlags.None, new IPEndPoint(IPAddress.Any, 0));
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                _receiving = 0;
                return;
            }
            _receiving = 0;
            OnReceived(result.RemoteEndPoint, _receiveBuffer, 0, result.ReceivedBytes);
        });
    }

    public virtual bool SendAsync(EndPoint endpoint, byte[] buffer)
    {
        var socket = _socket;
        if (socket == null)
            return false;
        socket.SendTo(buffer, endpoint);
        return true;
    }

    /// <summary>Stops the server if it is still started.</summary>
    public void Dispose() => Stop();

    protected virtual void OnStarted() { }
    protected virtual void OnStopped() { }
    protected virtual void OnReceived(EndPoint endpoint, byte[] buffer, long offset, long size) { }
}
