using AutomationSim.Interfaces;

namespace CsrListener;

public class SiaReplyBuilder : IReplyBuilder
{
    private readonly ICrcCalculator _crcCalculator;
    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

    public SiaReplyBuilder(ICrcCalculator crcCalculator)
    {
        _crcCalculator = crcCalculator;
    }

    public EventReplyDto Build(EventDto eventDto)
    {
        /* 
        * CSR Reply messages are all ascii bytes formatted like this: 
        * \x0A DF6A nn t ssss <R><L> x ] <CR>
        * Where 
        * \x0A   Always the first character
        * DF6A   4-byte hex crc of the packet from t through to ']'. 
        * nn     2-byte hex byte count of the packet from t through to ']'. 
        * t ssss <R><L> x   copied from the incoming message
        * ']'  Terminator character for event reply message
        */

        // A message shorter than 17 bytes is padded with '0' so that the reply always has its full 19 bytes
        var replyBytes = eventDto.FullMessage.Concat(Enumerable.Repeat((byte)0x30, 17)).Take(17).ToArray().Concat(new byte[] { 0x5D, 0x0D }).ToArray();

        Log.Debug("ReplyBytes Step 1: {ReplyBytesStep1}", replyBytes.ToFormattedString());

        // If the incoming message was not valid, use zeros for the sequence, receiver and line numbers in the reply
        if (!eventDto.IsValid)
            new byte[] { 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30 }.CopyTo(replyBytes, 8);

        Log.Debug("ReplyBytes Step 2: {ReplyBytesStep2}", replyBytes.ToFormattedString());

        // re-calculate the CRC after twiddling with the sequence number
        var byteCount = replyBytes.Length - 7 - 1;  // the first seven bytes and the trailing <cr> don't count
        var bytesToCalcReplyCrc = replyBytes.Skip(7).Take(byteCount).ToArray();

        Log.Debug($"Data for reply crc calc: {bytesToCalcReplyCrc.ToFormattedString()}");

        var calculatedReplyCrc = _crcCalculator.GetCrc16Ushort(bytesToCalcReplyCrc);  // CRC-16/ARC
        var replyCrcBytes = System.Text.Encoding.ASCII.GetBytes(calculatedReplyCrc.ToString("X4"));
        Log.Debug("Calculated reply crc: {ReplyCrc}, {ReplyCrcBytes}", calculatedReplyCrc, replyCrcBytes.ToFormattedString());

        // The CRC must be computed after the zeroing above, because the zeroed bytes are part of
        // the covered data.
        replyCrcBytes.CopyTo(replyBytes, 1);

        // add the byte count 
        new byte[] { 0x30, 0x42 }.CopyTo(replyBytes, 5);

        Log.Debug("ReplyBytes Step 3: {ReplyBytesStep3}", replyBytes.ToFormattedString());

        return new EventReplyDto()
        {
            ReplyBytes = replyBytes,
            HumanReadableReply = replyBytes.ToHumanReadableMessage(),
            ReplyType = eventDto.IsValid ? ReplyTypes.Ack : ReplyTypes.Nak,
        };
    }
}
