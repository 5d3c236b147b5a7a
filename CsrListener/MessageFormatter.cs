/*
 * Declares an empty internal class that holds no state or behaviour.
 */
namespace CsrListener;

internal class MessageFormatter
{
}
