namespace Trinity.TestingLogger;

/// <summary>
/// The inserted row, holding the id that the mutation asks back.
/// </summary>
public class AutomationEventResponse
{
    public string Id { get; set; }
}
