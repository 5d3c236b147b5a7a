/*
 * Computes CRC-16/ARC over bytes or ASCII text and returns it as bytes, a hex string or a ushort,
 * and checks a received CRC against a computed one. Every result comes from one shared Crc
 * instance that each method clears before appending data, so correct results depend on no other
 * call running on the same object at the same time.
 */
using AutomationSim.Interfaces;
using InvertedTomato.IO;

namespace CsrListener;
public class SiaDc07CrcCalculator : ICrcCalculator
{
    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    private readonly Crc _crc = CrcAlgorithm.CreateCrc16Arc();
    public byte[] GetCrc16Bytes(byte[] data)
    {
        _crc.Clear();
        _crc.Append(data);
        var crcBytes = _crc.ToByteArray();

        Log.Debug($"Data for crc calc: {data.ToFormattedString()}, crc: {crcBytes.ToFormattedString()}");
        return crcBytes;
    }

    public byte[] GetCrc16Bytes(string asciiData)
    {
        var messageBytes = System.Text.Encoding.ASCII.GetBytes(asciiData);
        return GetCrc16Bytes(messageBytes);
    }

    public string GetCrc16HexString(byte[] data)
    {
        _crc.Clear();
        _crc.Append(data);
        return _crc.ToHexString();
    }

    public string GetCrc16HexString(string asciiData)
    {
        var messageBytes = System.Text.Encoding.ASCII.GetBytes(asciiData);
        return GetCrc16HexString(messageBytes);
    }

    public ushort GetCrc16Ushort(byte[] data)
    {
        _crc.Clear();
        _crc.Append(data);
        // The CRC is 16 bits wide, so narrowing the 64-bit value keeps the whole result.
        return (ushort)_crc.ToUInt64();
    }

    public ushort GetCrc16Ushort(string asciiData)
    {
        var messageBytes = System.Text.Encoding.ASCII.GetBytes(asciiData);
        return GetCrc16Ushort(messageBytes);
    }

    public bool ValidateCrcBytes(byte[] data, ushort expectedCrc)
    {
        Log.Debug($"expectedCrc: {expectedCrc}");

        // The expected value is compared as a number, so the caller must already have parsed it
        // from its hex text.
        return GetCrc16Ushort(data) == expectedCrc;
    }
}
