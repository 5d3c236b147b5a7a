// Stand-in for a central-station receiver, the device that sends event messages to the
// automation simulator. It frames one message, sends it and prints the simulator's reply.
//   Receiver udp PORT sia|6500 MESSAGE [--host H] [--key HEX] [--header N] [--trailer N]
//   Receiver tcp PORT sia|6500 MESSAGE [--key HEX] [--header N] [--trailer N]
// udp sends to H:PORT (127.0.0.1 unless --host); tcp listens on 127.0.0.1:PORT and sends once
// the simulator connects. For sia, MESSAGE is the body from the type to the closing character,
// e.g. "a00010102#1234|1131 01 015]"; for 6500 it is the text between header and trailer.
using System.Net;
using System.Net.Sockets;
using System.Text;
using AutomationSim.Interfaces;
using CsrListener;
using Ixdalin.Csr.Cryptography;

if (args.Length < 4 || args.Length % 2 != 0)
{
    Console.Error.WriteLine("usage: Receiver udp|tcp PORT sia|6500 MESSAGE [--host H] [--key HEX] [--header N] [--trailer N]");
    return 2;
}

var (transport, port, protocol, message) = (args[0], int.Parse(args[1]), args[2], args[3]);
var options = new Dictionary<string, string>();
for (var i = 4; i < args.Length; i += 2)
    options[args[i]] = args[i + 1];
string Option(string name, string otherwise) => options.TryGetValue(name, out var value) ? value : otherwise;

byte[] frame;
if (protocol == "sia")
{
    // LF, CRC-16/ARC as four hex digits, the length as two hex digits, the body, CR.
    var crc = new SiaDc07CrcCalculator().GetCrc16HexString(message);
    frame = Encoding.ASCII.GetBytes($"\n{crc}{message.Length:X2}{message}\r");
}
else
{
    // Header (none when 0), the message, the trailer: 0 and 0x14 unless given.
    var header = byte.Parse(Option("--header", "0"));
    var trailer = byte.Parse(Option("--trailer", "20"));
    frame = (header == 0 ? [] : new[] { header }).Concat(Encoding.ASCII.GetBytes(message)).Append(trailer).ToArray();
}

ICryptographer cryptographer = options.ContainsKey("--key") ? new AesCrypto(Convert.FromHexString(options["--key"])) : new NoCrypto();
Console.WriteLine($"frame: {frame.ToHumanReadableMessage()}");
var sent = cryptographer.Encrypt(frame);

byte[] reply;
if (transport == "udp")
{
    using var client = new UdpClient();
    await client.SendAsync(sent, sent.Length, Option("--host", "127.0.0.1"), port);
    reply = (await client.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(10))).Buffer;
}
else
{
    var listener = new TcpListener(IPAddress.Loopback, port);
    listener.Start();
    Console.WriteLine($"waiting for the simulator to connect to 127.0.0.1:{port}");
    using var connection = await listener.AcceptTcpClientAsync();
    listener.Stop();
    var stream = connection.GetStream();
    await stream.WriteAsync(sent);
    var buffer = new byte[4096];
    var size = await stream.ReadAsync(buffer).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
    reply = buffer[..size];
}

Console.WriteLine($"reply: {cryptographer.Decrypt(reply).ToHumanReadableMessage()}");
return 0;
