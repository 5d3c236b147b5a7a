// Stand-in for the CRC part of the InvertedTomato.IO package, which no registry here serves.
// Only what SiaDc07CrcCalculator calls: a CRC-16/ARC ("123456789" gives 0xBB3D).
namespace InvertedTomato.IO;

public static class CrcAlgorithm
{
    /// <summary>CRC-16/ARC: polynomial 0x8005 reflected (0xA001), initial 0, no final xor.</summary>
    public static Crc CreateCrc16Arc() => new Crc(16, 0xA001, 0);
}

/// <summary>
/// A reflected CRC that is fed bytes with Append and read back as a number, bytes or hex.
/// </summary>
public class Crc
{
    private readonly int _width;
    private readonly ulong _reflectedPolynomial;
    private readonly ulong _initial;
    private ulong _value;

    public Crc(int width, ulong reflectedPolynomial, ulong initial)
    {
        _width = width;
        _reflectedPolynomial = reflectedPolynomial;
        _initial = initial;
        _value = initial;
    }

    public Crc Clear()
    {
        _value = _initial;
        return this;
    }

    public Crc Append(byte[] data)
    {
        foreach (var b in data)
        {
            _value ^= b;
            for (var bit = 0; bit < 8; bit++)
                _value = (_value & 1) != 0 ? (_value >> 1) ^ _reflectedPolynomial : _value >> 1;
        }
        return this;
    }

    public ulong ToUInt64() => _value;

    /// <summary>Most significant byte first.</summary>
    public byte[] ToByteArray()
    {
        var bytes = new byte[_width / 8];
        for (var i = 0; i < bytes.Length; i++)
            bytes[i] = (byte)(_value >> (8 * (bytes.Length - 1 - i)));
        return bytes;
    }

    public string ToHexString() => _value.ToString("X" + _width / 4);
}
