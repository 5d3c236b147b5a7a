using Newtonsoft.Json;

namespace Trinity.TestingLogger;

/// <summary>
/// The data of the AddAutomationEvent mutation: the inserted row.
/// </summary>
public class AddAutomationEventResponse
{
    [JsonProperty("insert_automationEvent_one")]
    public AutomationEventResponse InsertAutomationEventOne { get; set; }
}
