namespace AutomationSim.Interfaces;

/// <summary>
/// Turns the decrypted bytes of one automation message into an EventDto.
/// </summary>
public interface IMessageParser
{
    EventDto Parse(byte[] automationEventBytes);
}

/// <summary>
/// Builds the ACK or NAK reply to a parsed event.
/// </summary>
public interface IReplyBuilder
{
    EventReplyDto Build(EventDto eventDto);
}

public interface ICrcCalculator
{
    byte[] GetCrc16Bytes(byte[] data);
    byte[] GetCrc16Bytes(string asciiData);
    string GetCrc16HexString(byte[] data);
    string GetCrc16HexString(string asciiData);
    ushort GetCrc16Ushort(byte[] data);
    ushort GetCrc16Ushort(string asciiData);
    bool ValidateCrcBytes(byte[] data, ushort expectedCrc);
}

/// <summary>
/// Records each event and its reply in a test-results service.
/// </summary>
public interface ITestEventLogger
{
    Task Log(EventDto eventDto, EventReplyDto eventReplyDto);
    Task<HealthCheckResult> HealthCheck();
}

public enum HealthCheckResult { Pass, Fail }

public enum TransportTypes { Udp, Tcp }
