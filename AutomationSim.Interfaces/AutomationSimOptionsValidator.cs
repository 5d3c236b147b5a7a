/*
 * Checks a loaded AutomationSimOptions with FluentValidation, one rule per field, so a single
 * options object can collect several messages at once. The IP and key rules run whatever the
 * chosen transport or encryption setting.
 */
using System.Net;
using FluentValidation;

namespace AutomationSim.Interfaces;

public class AutomationSimOptionsValidator : AbstractValidator<AutomationSimOptions>
{
    public AutomationSimOptionsValidator()
    {
        RuleFor(o => o.AutomationProtocol).Must(p => p is "6500" or "SIA").WithMessage("Must be 6500 or SIA.");
        RuleFor(o => o.TransportProtocol).Must(p => p is "UDP" or "TCP").WithMessage("Must be UDP or TCP.");
        RuleFor(o => o.AutomationPort).InclusiveBetween(0, 65535);
        RuleFor(o => o.TcpServerPort).InclusiveBetween(0, 65535);
        // A null IP is tested as an empty string, which never parses, so a missing TcpServerIp
        // fails even when the transport is UDP.
        RuleFor(o => o.TcpServerIp).Must(ip => IPAddress.TryParse(ip ?? "", out _)).WithMessage("Must be an IP address.");
        // 32, 48 or 64 hex digits give a 128, 192 or 256-bit key.
        RuleFor(o => o.EncryptionKey)
            .Must(k => string.IsNullOrEmpty(k) || (k.Length is 32 or 48 or 64 && k.All(Uri.IsHexDigit)))
            .WithMessage("Must be empty or 32, 48 or 64 hex digits.");
        // The length rule above lets an empty key through; this rule rejects it only while
        // encryption is on.
        RuleFor(o => o.EncryptionKey).NotEmpty().When(o => o.EnableEncryption).WithMessage("A key is needed when encryption is enabled.");
    }
}
