// Stand-in for the TCP client of the NetCoreServer package, which no registry here serves.
// Only what TcpAutomationClient calls, on a real socket: connect, receive loop, send, disconnect.
using System.Net;
using System.Net.Sockets;

namespace NetCoreServer;

public class TcpClient
{
    private readonly object _lock = new object();
    private Socket _socket;

    public TcpClient(string address, int port)
    {
        Endpoint = new IPEndPoint(IPAddress.Parse(address), port);
    }

    public Guid Id { get; } = Guid.NewGuid();
    public EndPoint Endpoint { get; }
    public bool IsConnected { get; private set; }

    /// <summary>
    /// Starts connecting and returns at once. A failed connect raises OnError, then
    /// OnDisconnected; a good one raises OnConnected and then OnReceived for each read.
    /// </summary>
    public virtual bool ConnectAsync()
    {
        Socket socket;
        lock (_lock)
        {
            if (_socket != null)
                return false;
            socket = _socket = new Socket(Endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }

        Task.Run(async () =>
        {
            try
            {
                await socket.ConnectAsync(Endpoint);
                IsConnected = true;
                OnConnected();
                var buffer = new byte[8192];
                int size;
                while ((size = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None)) > 0)
                    OnReceived(buffer, 0, size);
            }
            catch (SocketException e)
            {
                if (_socket == socket)
                    OnError(e.SocketErrorCode);
            }
            catch (ObjectDisposedException)
            {
            }
            Close(socket);
        });
        return true;
    }

    public virtual bool DisconnectAsync()
    {
        var socket = _socket;
        if (socket == null)
            return false;
        Close(socket);
        return true;
    }

    public virtual bool SendAsync(byte[] buffer)
    {
        var socket = _socket;
        if (socket == null || !IsConnected)
            return false;
        try
        {
            socket.Send(buffer);
            return true;
        }
        catch (SocketException e)
        {
            OnError(e.SocketErrorCode);
            return false;
        }
    }

    /// <summary>
    /// Closes the socket once, whoever asks first, then raises OnDisconnected.
    /// </summary>
    private void Close(Socket socket)
    {
        lock (_lock)
        {
            if (_socket != socket)
                return;
            _socket = null;
        }
        try
        {
            if (socket.Connected)
                socket.Shutdown(SocketShutdown.Both);
        }
        catch (SocketException)
        {
        }
        socket.Dispose();
        IsConnected = false;
        OnDisconnected();
    }

    protected virtual void OnConnected() { }
    protected virtual void OnDisconnected() { }
    protected virtual void OnReceived(byte[] buffer, long offset, long size) { }
    protected virtual void OnError(SocketError error) { }
}
