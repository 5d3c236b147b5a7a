/*
 * Implements ITestEventLogger with no effect: Log discards every event at once and HealthCheck
 * always reports Pass.
 */
using System.Threading.Tasks;
using AutomationSim.Interfaces;

namespace Trinity.TestingLogger;

// This logger does nothing.
public class NullLogger : ITestEventLogger
{
    public Task Log(EventDto eventDto, EventReplyDto eventReplyDto)
    {
        return Task.CompletedTask;
    }

    public async Task<HealthCheckResult> HealthCheck()
    {
        return HealthCheckResult.Pass;
    }

}
