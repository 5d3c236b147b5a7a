/*
 * Handles one decrypted message per call: the parser builds an event, the reply builder derives
 * the reply, and both go to the local log and to the test event logger before the reply bytes
 * return to the transport. A record counter numbers the logged messages until ResetRecordCounter
 * sets it back to zero.
 */
using AutomationSim.Interfaces;

namespace CsrListener;

public class MessageProcessor : IMessageProcessor
{
    private readonly IMessageParser _messageParser;
    private readonly IReplyBuilder _replyBuilder;
    private readonly ITestEventLogger _testEventLogger;
    /// <summary>
    /// Pre-incremented when logged, so the first message after a reset shows as &lt;1&gt;.
    /// </summary>
    private int _recordNumber = 0;

    public bool DisplaySpacesAsS { get; set; } = false;

    public void ResetRecordCounter()
    {
        _recordNumber = 0;
    }

    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

    public MessageProcessor(IMessageParser messageParser, IReplyBuilder replyBuilder, ITestEventLogger testEventLogger)
    {
        _messageParser = messageParser;
        _replyBuilder = replyBuilder;
        _testEventLogger = testEventLogger;
    }

    public byte[] Evaluate(byte[] incomingMessageBytes, string receiverAddress)
    {
        var eventDto = _messageParser.Parse(incomingMessageBytes);
        eventDto.ReceiverAddress = receiverAddress;

        if (eventDto.IsValid)
            Log.Debug($"PARSE RESULT: {eventDto.ErrorCode}");
        else
            Log.Error($"PARSE RESULT: {eventDto.ErrorCode} - {eventDto.ErrorMessage}");

        var eventReplyDto = _replyBuilder.Build(eventDto);

        // For example 'A B' is logged as 'AsB'.
        var humanReadableMessage = DisplaySpacesAsS ? eventDto.HumanReadableMessage.Replace(' ', 's') : eventDto.HumanReadableMessage;

        Log.Fatal($"<{++_recordNumber}> {humanReadableMessage} => {eventReplyDto.ReplyType} {eventReplyDto.ReplyBytes.ToHumanReadableMessage()} ");

        try
        {
            // Blocks until the async logger finishes; a failure is logged and rethrown, so no
            // reply bytes are returned for that message.
            _testEventLogger.Log(eventDto, eventReplyDto).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Logging event to Robot API");
            throw;
        }

        return eventReplyDto.ReplyBytes;
    }
}
