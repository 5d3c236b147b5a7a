/*
 * Evaluates incoming message bytes, along with their address, into returned bytes; it also has a
 * record counter that can be reset.
 */
namespace CsrListener
{
    public interface IMessageProcessor
    {
        bool DisplaySpacesAsS { get; set; }

        byte[] Evaluate(byte[] incomingMessageBytes, string address);
        void ResetRecordCounter();
    }
}
