/*
 * Checks the options validator against the base options from ListenerJobTests.Options. Those
 * options pass, and so do the same options with encryption on and a 48-character key. Each of
 * eight single changes must then give exactly one error, on the property named beside it.
 */
using AutomationSim.Interfaces;
using Xunit;

namespace Tests;

public class AutomationSimOptionsValidatorTests
{
    [Fact]
    public void EachRuleRejectsWhatTheSimulatorCannotUse()
    {
        var validator = new AutomationSimOptionsValidator();
        var encrypted = ListenerJobTests.Options();
        encrypted.EnableEncryption = true;
        // A 48-character key of hex digits passes. Below, 31 characters or 32 non-hex 'g'
        // characters fail, so the validator checks both the length and the hex digits.
        encrypted.EncryptionKey = new string('a', 48);
        Assert.True(validator.Validate(ListenerJobTests.Options()).IsValid);
        Assert.True(validator.Validate(encrypted).IsValid);

        var cases = new (Action<AutomationSimOptions> Change, string Property)[]
        {
            (o => o.AutomationProtocol = "6600", nameof(AutomationSimOptions.AutomationProtocol)),
            (o => o.TransportProtocol = "tcp", nameof(AutomationSimOptions.TransportProtocol)),
            (o => o.AutomationPort = 65536, nameof(AutomationSimOptions.AutomationPort)),
            (o => o.TcpServerPort = -1, nameof(AutomationSimOptions.TcpServerPort)),
            (o => o.TcpServerIp = "receiver", nameof(AutomationSimOptions.TcpServerIp)),
            (o => o.EncryptionKey = new string('a', 31), nameof(AutomationSimOptions.EncryptionKey)),
            (o => o.EncryptionKey = new string('g', 32), nameof(AutomationSimOptions.EncryptionKey)),
            (o => o.EnableEncryption = true, nameof(AutomationSimOptions.EncryptionKey)),
        };
        foreach (var (change, property) in cases)
        {
            var options = ListenerJobTests.Options();
            change(options);
            // Assert.Single fails when a change trips no rule or more than one, so each case pins
            // down exactly one rule.
            Assert.Equal(property, Assert.Single(validator.Validate(options).Errors).PropertyName);
        }
    }
}
