namespace AutomationSim.Interfaces;

public enum ErrorCodes
{
    NoError,
    LeadingBytesError,
    TrailingBytesError,
    UnsupportedMessageType,
    HexLengthError,
    CrcError,
    ParseException,
}

/// <summary>
/// One automation message as received, with the fields the parser read from it. The event is
/// valid until SetError records why it is not.
/// </summary>
public class EventDto
{
    public byte[] FullMessage { get; set; }
    public string HumanReadableMessage { get; set; }
    public string ReceiverAddress { get; set; }
    // The Robot API declares the type non-null, and a frame rejected before its type byte is
    // read is still recorded.
    public string PanelEventType { get; set; } = "UNKNOWN";
    public int SequenceNumber { get; set; }
    public int ReceiverNumber { get; set; }
    public int LineNumber { get; set; }
    public string AccountNumber { get; set; }
    public string Payload { get; set; }
    public ErrorCodes ErrorCode { get; private set; } = ErrorCodes.NoError;
    public string ErrorMessage { get; private set; }

    public bool IsValid => ErrorCode == ErrorCodes.NoError;

    public void SetError(ErrorCodes errorCode, string errorMessage)
    {
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
    }

    /// <summary>The message as the log lines show it.</summary>
    public override string ToString() => HumanReadableMessage;
}

public enum ReplyTypes { Ack, Nak }

public class EventReplyDto
{
    public byte[] ReplyBytes { get; set; }
    public string HumanReadableReply { get; set; }
    public ReplyTypes ReplyType { get; set; }
}
