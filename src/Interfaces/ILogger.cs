/*
 * A disposable log sink; LogManager disposes each one on shutdown or when it is unregistered.
 */
using System;

namespace IBM.StaticAnalyzer.DiscoveryBase.Interfaces
{
    public interface ILogger : IDisposable
    {
        void log(DiscoveryBase.Logging.Message message);
        void log(DiscoveryBase.Logging.Message message, Exception e);
    }
}
