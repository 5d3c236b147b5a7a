/*
 * Runs whole exchanges over loopback, byte for byte. A frame passes through a real
 * UdpAutomationServer or TcpAutomationClient into MessageProcessor with NullLogger, and the reply
 * is compared exactly. ExchangeOverUdp picks a free port, starts the server, sends one datagram
 * encrypted with the client's cryptographer and decrypts the reply, stopping the server in
 * finally. The SIA tests expect SiaAck for SiaFrame over UDP, over TCP with the simulator as
 * client, and under AES. The 6500 theory expects an ack only for a correctly framed message.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using AutomationSim.Interfaces;
using CsrListener;
using Ixdalin.Csr.Cryptography;
using Trinity.TestingLogger;
using Xunit;

namespace Tests;

/// <summary>
/// Each job through the parts as the program joins them: parser, reply builder, NullLogger,
/// cryptographer and transport, on 127.0.0.1.
/// </summary>
public class ListenerJobTests
{
    // CRC-16/ARC EB07 over the 0x1B bytes from 'a' to ']'.
    static readonly byte[] SiaFrame = Encoding.ASCII.GetBytes("\nEB071Ba00010102#1234|1131 01 015]\r");
    /// <summary>
    /// The ack keeps the frame's a00010102 and ends its 0x0B-byte body with #] and no account. It
    /// carries its own CRC.
    /// </summary>
    static readonly byte[] SiaAck = Encoding.ASCII.GetBytes("\nE6830Ba00010102#]\r");

    /// <summary>
    /// These base options are shared with the other test classes: SIA over UDP, 6500 framing of 0
    /// and 0x14, and an empty key.
    /// </summary>
    internal static AutomationSimOptions Options() => new()
    {
        AutomationProtocol = "SIA",
        TransportProtocol = "UDP",
        AutomationPort = 10000,
        TcpServerIp = "127.0.0.1",
        TcpServerPort = 7800,
        D6500LeadingCharacter = 0,
        D6500TrailingCharacter = 0x14,
        EncryptionKey = "",
        FileFormatVersion = 1,
    };

    static MessageProcessor SiaProcessor()
    {
        var crc = new SiaDc07CrcCalculator();
        return new MessageProcessor(new SiaMessageParser(crc, Options()), new SiaReplyBuilder(crc), new NullLogger());
    }

    static async Task<byte[]> ExchangeOverUdp(IMessageProcessor processor, ICryptographer serverCrypto, ICryptographer clientCrypto, byte[] frame)
    {
        // A UdpClient bound to port 0 gets a free port, and it is disposed before the server binds
        // that same port.
        int port;
        using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            port = ((IPEndPoint)probe.Client.LocalEndPoint!).Port;

        var server = new UdpAutomationServer(new IPEndPoint(IPAddress.Loopback, port), serverCrypto, processor);
        await server.StartAsync();
        try
        {
            using var client = new UdpClient();
            var sent = clientCrypto.Encrypt(frame);
            await client.SendAsync(sent, sent.Length, "127.0.0.1", port);
            // The 5-second WaitAsync turns a missing reply into a TimeoutException instead of a
            // hang.
            var reply = await client.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
            return clientCrypto.Decrypt(reply.Buffer);
        }
        finally
        {
            // Stopping in finally frees the port even when the exchange times out.
            await server.StopAsync();
        }
    }

    [Fact]
    public async Task SiaFrameOverUdpGetsItsAck()
    {
        var reply = await ExchangeOverUdp(SiaProcessor(), new NoCrypto(), new NoCrypto(), SiaFrame);

        Assert.Equal(SiaAck, reply);
    }

    [Fact]
    public async Task SiaFrameOverTcpClientGetsItsAck()
    {
        var receiver = new TcpListener(IPAddress.Loopback, 0);
        receiver.Start();
        // Here the simulator is the TCP client and the test listens as the receiver. The accept
        // below waits for the connection that StartAsync opens.
        var transport = new TcpAutomationClient("127.0.0.1", ((IPEndPoint)receiver.LocalEndpoint).Port, new NoCrypto(), SiaProcessor());
        try
        {
            await transport.StartAsync();
            using var connection = await receiver.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(5));
            var stream = connection.GetStream();
            await stream.WriteAsync(SiaFrame);

            // ReadExactlyAsync waits for exactly the ack's length, because TCP may deliver the
            // reply in pieces.
            var reply = new byte[SiaAck.Length];
            await stream.ReadExactlyAsync(reply).AsTask().WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal(SiaAck, reply);
        }
        finally
        {
            await transport.StopAsync();
            receiver.Stop();
        }
    }

    [Fact]
    public async Task AesEncryptedExchangeDecryptsToTheAck()
    {
        // The key is 32 bytes, and both sides use it, so the decrypted reply must equal the plain
        // ack.
        var key = Convert.FromHexString("000102030405060708090A0B0C0D0E0F101112131415161718191A1B1C1D1E1F");

        var reply = await ExchangeOverUdp(SiaProcessor(), new AesCrypto(key), new AesCrypto(key), SiaFrame);

        Assert.Equal(SiaAck, reply);
    }

    /// <summary>
    /// With leading character 0x02 and trailer 0x14, a message with both gets ack [06]. A CR in
    /// place of the trailer, or a missing leading 0x02, gets [15].
    /// </summary>
    [Theory]
    [InlineData("\u00021234 18 1131 01 015\u0014", "[06]")]
    [InlineData("\u00021234 18 1131 01 015\r", "[15]")]
    [InlineData("1234 18 1131 01 015\u0014", "[15]")]
    public async Task D6500MessageGetsAckOnlyWhenFramed(string message, string expectedReply)
    {
        var options = Options();
        options.D6500LeadingCharacter = 0x02;
        var processor = new MessageProcessor(new D6500MessageParser(options), new D6500ReplyBuilder(), new NullLogger());

        var reply = await ExchangeOverUdp(processor, new NoCrypto(), new NoCrypto(), Encoding.ASCII.GetBytes(message));

        // ToHumanReadableMessage shows the one-byte reply as bracketed hex.
        Assert.Equal(expectedReply, reply.ToHumanReadableMessage());
    }
}
