/*
 * Describes a transport that can be started and stopped, identified by its transport type, address
 * and port.
 */
using System.Threading.Tasks;
using AutomationSim.Interfaces;

namespace CsrListener
{
    public interface ICommTransporter
    {
        Task StartAsync();
        Task StopAsync();
        TransportTypes TransportType { get; }
        string Address { get; }
        int Port { get; }
    }
}
