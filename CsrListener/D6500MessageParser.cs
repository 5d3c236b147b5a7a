/*
 * Turns one 6500 frame into an EventDto, using the header and trailer bytes set in the options. A
 * bad frame or any exception is recorded on the event with SetError, so callers always get an
 * event back.
 */
using AutomationSim.Interfaces;

namespace CsrListener;

public class D6500MessageParser : IMessageParser
{
    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    private readonly AutomationSimOptions _automationSimOptions;

    public D6500MessageParser(AutomationSimOptions automationSimOptions)
    {
        _automationSimOptions = automationSimOptions;
    }

    /// <summary>
    /// Never throws. A 6500 message is an optional header byte, the ASCII message and a trailer
    /// byte; a leading character of 0 means there is no header.
    /// </summary>
    public EventDto Parse(byte[] automationEventBytes)
    {
        // The type is set before any check, so rejected frames carry it too.
        var retVal = new EventDto() { FullMessage = automationEventBytes, PanelEventType = "6500" };

        // Filled before the try, so every returned event has its display text.
        retVal.HumanReadableMessage = automationEventBytes.ToHumanReadableMessage();

        try
        {
            var header = _automationSimOptions.D6500LeadingCharacter;
            var trailer = _automationSimOptions.D6500TrailingCharacter;
            var headerByteCount = header == 0 ? 0 : 1;

            // With no header, the first byte is not looked at. On an empty array First() throws,
            // which becomes ParseException.
            if (headerByteCount == 1 && automationEventBytes.First() != header)
            {
                retVal.SetError(ErrorCodes.LeadingBytesError, $"Incorrect leading character. Should be {header:X2}.");
                return retVal;
            }

            if (automationEventBytes.Last() != trailer)
            {
                retVal.SetError(ErrorCodes.TrailingBytesError, $"Incorrect trailing character. Should be {trailer:X2}.");
                return retVal;
            }

            // With header 0x02 and trailer 0x03, the bytes 02 41 42 03 give start 1 and length
            // 4-1-1=2, so "AB". A one-byte frame that matches both header and trailer gives length
            // -1; GetString throws, and the event gets ParseException.
            retVal.Payload = System.Text.Encoding.ASCII.GetString(automationEventBytes, headerByteCount, automationEventBytes.Length - headerByteCount - 1);
            Log.Debug("Payload = " + retVal.Payload);
        }
        catch (Exception e)
        {
            Log.Error(e, "6500 Parser error");
            retVal.SetError(ErrorCodes.ParseException, "6500 Parser error: " + e.Message);
        }

        return retVal;
    }
}
