namespace AutomationSim.Interfaces;

/// <summary>
/// The simulator's settings, as stored in its JSON options file.
/// </summary>
public class AutomationSimOptions
{
    /// <summary>"6500" or "SIA"</summary>
    public string AutomationProtocol { get; set; }

    /// <summary>"UDP" (listen on AutomationPort) or "TCP" (connect to TcpServerIp:TcpServerPort)</summary>
    public string TransportProtocol { get; set; }

    public int AutomationPort { get; set; }
    public string TcpServerIp { get; set; }
    public int TcpServerPort { get; set; }

    /// <summary>The 6500 header byte; 0 means the messages have no header.</summary>
    public byte D6500LeadingCharacter { get; set; }

    public byte D6500TrailingCharacter { get; set; }
    public bool EnableEncryption { get; set; }

    /// <summary>The AES key as hex text, 4 bits a character.</summary>
    public string EncryptionKey { get; set; }

    public bool RobotApiEnabled { get; set; }

    /// <summary>The Robot API's GraphQL endpoint, used when RobotApiEnabled.</summary>
    public string RobotApiUrl { get; set; }

    public int FileFormatVersion { get; set; }
}
