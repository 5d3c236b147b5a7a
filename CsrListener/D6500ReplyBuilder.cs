/*
 * Turns a parsed event into a one-byte reply: 0x06 with Ack when the event is valid, otherwise
 * 0x15 with Nak.
 */
using AutomationSim.Interfaces;

namespace CsrListener;

public class D6500ReplyBuilder : IReplyBuilder
{
    public EventReplyDto Build(EventDto eventDto)
    {
        return new EventReplyDto()
        {
            ReplyBytes = eventDto.IsValid ? new byte[] { 0x06 } : new byte[] { 0x15 },
            HumanReadableReply = eventDto.IsValid? "[06]" : "[15]",
            ReplyType = eventDto.IsValid ? ReplyTypes.Ack : ReplyTypes.Nak,
        };
    }
}
