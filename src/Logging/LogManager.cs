/*
 * A single process-wide LogManager, created on first use, forwards every message to each
 * registered logger. Its constructor tries to register a DefaultLogger and swallows any failure,
 * so it can end up with no loggers, in which case log calls do nothing.
 */
using System;
using System.Collections.Generic;

namespace IBM.StaticAnalyzer.DiscoveryBase.Logging
{
    public sealed class LogManager
    {
        private static volatile LogManager m_instance = null;
        private static List<Interfaces.ILogger> m_loggers = null;

        private static object m_lock = new object();

        private LogManager()
        {
            m_loggers = new List<Interfaces.ILogger>();

            try
            {
                m_loggers.Add(new DefaultLogger());
            }
            catch (Exception)
            {
            }
        }

        public static LogManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    lock (m_lock)
                    {
                        // Checked again under the lock so that two threads racing past the first
                        // check create only one instance.
                        if (m_instance == null)
                            m_instance = new LogManager();
                    }
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Disposes the loggers but leaves them registered.
        /// </summary>
        public void shutdown()
        {
            foreach (var logger in m_loggers)
            {
                logger.Dispose();
            }
        }

        public void registerLogger(Interfaces.ILogger logger)
        {
            m_loggers.Add(logger);
        }

        public void unregisterLogger(Interfaces.ILogger logger)
        {
            // The logger is disposed even if it was not in the list.
            m_loggers.Remove(logger);
            logger.Dispose();
        }

        public void log(Message message)
        {
            foreach (var logger in m_loggers)
            {
                logger.log(message);
            }
        }

        public void log(Message message, Exception e)
        {
            foreach (var logger in m_loggers)
            {
                logger.log(message, e);
            }
        }
    }
}
