namespace Trinity.TestingLogger;

/// <summary>
/// Empty type with no members; nothing in this file reads or fills it.
/// </summary>
public class AutomationEventResponse
{
}
