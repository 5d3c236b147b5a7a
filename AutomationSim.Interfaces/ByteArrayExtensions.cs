namespace AutomationSim.Interfaces;

public static class ByteArrayExtensions
{
    /// <summary>
    /// Printable ASCII stays as itself; any other byte becomes [XX] in upper-case hex, so a CR
    /// shows as [0D].
    /// </summary>
    public static string ToHumanReadableMessage(this byte[] bytes) =>
        string.Concat(bytes.Select(b => b >= 0x20 && b < 0x7f ? ((char)b).ToString() : $"[{b:X2}]"));

    /// <summary>
    /// Hex bytes separated by spaces, for debug lines.
    /// </summary>
    public static string ToFormattedString(this byte[] bytes) => BitConverter.ToString(bytes).Replace('-', ' ');
}
