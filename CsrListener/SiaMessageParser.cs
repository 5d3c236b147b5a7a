using AutomationSim.Interfaces;

namespace CsrListener;

public class SiaMessageParser : IMessageParser
{
    private NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    private readonly ICrcCalculator _crcCalculator;
    private readonly AutomationSimOptions _automationSimOptions;

    public SiaMessageParser(ICrcCalculator crcCalculator, AutomationSimOptions automationSimOptions)
    {
        _crcCalculator = crcCalculator;
        _automationSimOptions = automationSimOptions;
    }

    /// <summary>
    /// Never throws. Any failure, including a short array or non-hex digits, becomes an error code
    /// on the returned EventDto.
    /// </summary>
    public EventDto Parse(byte[] automationEventBytes)
    {
        var retVal = new EventDto() { FullMessage = automationEventBytes };

        retVal.HumanReadableMessage = automationEventBytes.ToHumanReadableMessage();

        try
        {
            /* 
             * CSR messages are all ASCII bytes formatted like this: 
             * \x0A DF6A nn t ssss RR LL #aaaa|payload x \x0D
             * Where 
             * \x0A   Always the first character
             * DF6A   4-byte hex crc of the packet from t up to the trailing \x0D
             * nn     2-byte hex byte count of the packet from t up to the trailing \x0D
             * t      message type: TAB (0x09), 'A', 'a', 'c', 'p', 's' or 'Z'
             * ssss   4-digit sequence number of the event
             * RR     2-digit receiver number
             * LL     2-digit line number
             * #aaaa  account number, terminated by '|'
             * x      closing character after the payload
             * \x0D   Always the last character
            */

            const byte LF = 0x0a;
            const byte CR = 0x0d;

            // Validate the leading byte \x0a
            if (automationEventBytes.First() != LF)
            {
                retVal.SetError(ErrorCodes.LeadingBytesError, $"Incorrect leading character. Should be {LF:X2}.");
                return retVal;
            }

            // The type byte is checked before the trailer and the length. A message shorter than 8
            // bytes throws here and is reported as ParseException.
            var messageType = automationEventBytes[7];
            switch (messageType)
            {
                case (byte)'\t':
                    retVal.PanelEventType = "COMMON_FORMAT";
                    break;
                case (byte)'A':
                    retVal.PanelEventType = "MODEM_FORMAT";
                    break;
                case (byte)'a':
                    retVal.PanelEventType = "CONTACTID";
                    break;
                case (byte)'c':
                    retVal.PanelEventType = "EXPRESS_4X2";
                    break;
                case (byte)'p':
                    retVal.PanelEventType = "PULSE_3X1";
                    break;
                case (byte)'s':
                    retVal.PanelEventType = "PULSE_4X2";
                    break;
                case (byte)'Z':
                    retVal.PanelEventType = "INTERNAL_MESSAGE";
                    break;
                default:
                    retVal.PanelEventType = "UNKNOWN";
                    retVal.SetError(ErrorCodes.UnsupportedMessageType, $"Unsupported Message Type 0x{messageType:X2}. Should be 0x41 (A), 0x61 (a), 0x63 (c), 0x70 (p), 0x73 (s) or 0x09 (tab)");
                    return retVal;
            }

            // Validate the final byte \x0d 
            if (automationEventBytes.Last() != CR)
            {
                retVal.SetError(ErrorCodes.TrailingBytesError, $"Incorrect trailing character. Should be {CR:X2}.");
                return retVal;
            }

            const int headerByteCount = 7;    // the \x0A, the 4-char crc and the 2-char byte count
            const int trailerByteCount = 1;   // the trailing \x0D

            // For example "1A" gives 26 data bytes, so the whole frame must be 26 + 7 + 1 = 34
            // bytes long.
            var byteCountMessageData = ushort.Parse(System.Text.Encoding.ASCII.GetString(automationEventBytes, 5, 2), System.Globalization.NumberStyles.HexNumber);      // 'nn' byteCount

            var totalMessageByteCount = byteCountMessageData + headerByteCount + trailerByteCount;
            if (totalMessageByteCount != automationEventBytes.Length)
            {
                retVal.SetError(ErrorCodes.HexLengthError, $"Expected {totalMessageByteCount} bytes in message, but only found {automationEventBytes.Length}");
                return retVal;
            }

            // Validate the CRC
            var expectedCrc = ushort.Parse(System.Text.Encoding.ASCII.GetString(automationEventBytes, 1, 4), System.Globalization.NumberStyles.HexNumber);

            // the crc covers everything after the header up to the trailing \x0D
            var innerBytesToCalculateCrc = automationEventBytes.Skip(headerByteCount).Take(byteCountMessageData).ToArray();

            if (!_crcCalculator.ValidateCrcBytes(innerBytesToCalculateCrc, expectedCrc))
            {
                retVal.SetError(ErrorCodes.CrcError, "CRC is not correct.");
                return retVal;
            }

            retVal.SequenceNumber = int.Parse(System.Text.Encoding.ASCII.GetString(automationEventBytes, 8, 4), System.Globalization.NumberStyles.Integer);

            retVal.ReceiverNumber = byte.Parse(System.Text.Encoding.ASCII.GetString(automationEventBytes, 12, 2), System.Globalization.NumberStyles.Integer);
            retVal.LineNumber = byte.Parse(System.Text.Encoding.ASCII.GetString(automationEventBytes, 14, 2), System.Globalization.NumberStyles.Integer);

            // Takes everything from offset 16 up to but not including the trailing CR, which is
            // totalMessageByteCount - 16 - 1 bytes.
            var innerMessage = System.Text.Encoding.ASCII.GetString(automationEventBytes, 16, totalMessageByteCount - 17);
            Log.Debug("inner message: " + innerMessage);

            var pipeIndex = innerMessage.IndexOf("|");
            if (pipeIndex >= 0)
            {
                // If there is no '#', IndexOf returns -1, so the account starts at index 0.
                var accountStart = innerMessage.IndexOf('#') + 1;
                var accountLength = pipeIndex - accountStart;
                retVal.AccountNumber = innerMessage.Substring(accountStart, accountLength);
                // The "- 2" drops the closing character 'x' that follows the payload.
                retVal.Payload = innerMessage.Substring(pipeIndex + 1, innerMessage.Length - pipeIndex - 2);
            }
            else
            {
                // Without an account, the first character and the closing character are both
                // dropped.
                retVal.Payload = innerMessage.Substring(1, innerMessage.Length - 2);
            }

            Log.Debug("Payload = " + retVal.Payload);
        }
        catch (Exception e)
        {
            Log.Error(e, "SIA Parser error");
            retVal.SetError(ErrorCodes.ParseException, "SIA Parser error: " + e.Message);
            return retVal;
        }

        return retVal;
    }
}
