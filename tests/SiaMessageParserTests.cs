/*
 * Checks SiaMessageParser alone and together with SiaReplyBuilder on hand-made frames. Each broken
 * frame maps to one ErrorCodes value, and a valid frame fills the event fields. A Nak reply zeroes
 * the sequence, receiver and line and carries a CRC over its own body.
 */
using System.Text;
using AutomationSim.Interfaces;
using CsrListener;
using Xunit;

namespace Tests;

public class SiaMessageParserTests
{
    static readonly SiaDc07CrcCalculator Crc = new();

    /// <summary>
    /// Each case breaks one part of the valid frame: the leading LF, the type letter, the closing
    /// CR, the length (1C for a 0x1B body) and the CRC (EB08 for EB07). The last case is a frame
    /// cut off after the CRC, which gives ParseException.
    /// </summary>
    [Theory]
    [InlineData("XEB071Ba00010102#1234|1131 01 015]\r", ErrorCodes.LeadingBytesError)]
    [InlineData("\nEB071BQ00010102#1234|1131 01 015]\r", ErrorCodes.UnsupportedMessageType)]
    [InlineData("\nEB071Ba00010102#1234|1131 01 015]]", ErrorCodes.TrailingBytesError)]
    [InlineData("\nEB071Ca00010102#1234|1131 01 015]\r", ErrorCodes.HexLengthError)]
    [InlineData("\nEB081Ba00010102#1234|1131 01 015]\r", ErrorCodes.CrcError)]
    [InlineData("\nEB07", ErrorCodes.ParseException)]
    public void BrokenFrameGetsItsErrorCode(string frame, ErrorCodes expected)
    {
        var eventDto = new SiaMessageParser(Crc, ListenerJobTests.Options()).Parse(Encoding.ASCII.GetBytes(frame));

        Assert.False(eventDto.IsValid);
        Assert.Equal(expected, eventDto.ErrorCode);
    }

    [Fact]
    public void ValidFrameFillsTheEventFields()
    {
        var eventDto = new SiaMessageParser(Crc, ListenerJobTests.Options()).Parse(Encoding.ASCII.GetBytes("\nEB071Ba00010102#1234|1131 01 015]\r"));

        Assert.True(eventDto.IsValid);
        Assert.Equal(("CONTACTID", 1, 1, 2, "1234", "1131 01 015"),
            (eventDto.PanelEventType, eventDto.SequenceNumber, eventDto.ReceiverNumber, eventDto.LineNumber, eventDto.AccountNumber, eventDto.Payload));
        // The control bytes LF and CR show as bracketed hex, and the rest shows as text.
        Assert.Equal("[0A]EB071Ba00010102#1234|1131 01 015][0D]", eventDto.HumanReadableMessage);
    }

    /// <summary>
    /// Both Naks have 0x0B-byte bodies. The first ends in #] with no account. The second frame's
    /// body is only the type a, and its Nak has a ninth 0 where the # would be.
    /// </summary>
    [Theory]
    [InlineData("\n00001Ba00010102#1234|1131 01 015]\r", "\n260F0Ba00000000#]\r")]
    [InlineData("\nE8C101a\r", "\n16020Ba000000000]\r")]
    public void NakZeroesSequenceReceiverAndLineAndHasMatchingCrc(string frame, string expectedReply)
    {
        var eventDto = new SiaMessageParser(Crc, ListenerJobTests.Options()).Parse(Encoding.ASCII.GetBytes(frame));

        var reply = new SiaReplyBuilder(Crc).Build(eventDto);

        Assert.Equal(ReplyTypes.Nak, reply.ReplyType);
        Assert.Equal(expectedReply, Encoding.ASCII.GetString(reply.ReplyBytes));
    }
}
